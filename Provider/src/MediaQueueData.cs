using SQLite;
using System;

namespace Provider
{
    /// <summary>
    /// A media file waiting to download. The id is local and assigned by SQLite.
    /// </summary>
    public class MediaQueueData
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int SiteId { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// TypeId says which kind of media this is, as a MediaStorage.Type value.
        /// </summary>
        public int TypeId { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
