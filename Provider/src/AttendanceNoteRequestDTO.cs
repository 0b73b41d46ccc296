/*
 * Carries the site, date range, child ids, program category codes and day names that select which
 * attendance notes to look up.
 */
using System;

namespace Provider
{
    public class AttendanceNoteRequestDTO
    {
        public int SiteId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int[] ChildIds { get; set; }
        public string[] ProgramCategoryCodes { get; set; }
        public string[] Days { get; set; }
    }
}
