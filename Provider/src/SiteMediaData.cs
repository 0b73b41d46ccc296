using System;
using SQLite;

namespace Provider
{
    /// <summary>
    /// A media file the site holds on the device (created at start-up, cleared with the local
    /// data).
    /// </summary>
    public class SiteMediaData
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int SiteId { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// When the site's data was last updated; one row per site.
    /// </summary>
    public class SiteUpdatedStatusData
    {
        [PrimaryKey]
        public int SiteId { get; set; }
        public DateTime? UpdatedOn { get; set; }
    }
}
