/*
 * Holds a note for one site over a start and end date, with an array of day strings.
 */
using System;

namespace Provider
{
    public class SiteNoteSaveDTO
    {
        public int SiteId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Note { get; set; }
        public string[] Days { get; set; }
    }
}
