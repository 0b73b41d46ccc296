/*
 * Maps the time zone identifier of a site, with one row per SiteId.
 */
using SQLite;

namespace Provider
{
    public class SiteTimeZone
    {
        [PrimaryKey]
        public int SiteId { get; set; }
        public string TimeZoneId { get; set; }        
    }
}
