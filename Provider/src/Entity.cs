using SQLite;
using System;

namespace Provider
{
    /// <summary>
    /// DataType to track data package saving to local database from server
    /// </summary>
    public class Entity
    {
        private int entityId;
        private int siteId;
        /// <summary>
        /// Key = siteId_entityId
        /// Only used as primary key of the row of data stored in local database
        /// </summary>
        private string key;
        /// <summary>
        /// A public setter, so the key can be loaded as stored without being rebuilt.
        /// </summary>
        [PrimaryKey]
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        /// <summary>
        /// Key is set only when siteId and entityId are greater than 0
        /// </summary>
        public int SiteId
        {
            get { return siteId; }
            set
            {
                siteId = value;
                // Uses greater than zero rather than nonzero, so negative ids never form a key.
                // For example site 2 and entity 14 give "2_14".
                if (siteId > 0 && entityId > 0)
                {
                    Key = $"{siteId}_{entityId}";
                }
            }
        }

        /// <summary>
        /// Key is set only when siteId and entityId are greater than 0
        /// </summary>
        public int EntityId
        {
            get { return entityId; }
            set
            {
                entityId = value;
                // The same check as SiteId, so the two can be set in either order.
                if (siteId > 0 && entityId > 0)
                {
                    Key = $"{siteId}_{entityId}";
                }
            }
        }

        /// <summary>
        /// Data table name in server database
        /// </summary>
        public string EntityType { get; set; }
        /// <summary>
        /// Flag to indicate if initial data has been fetched from server
        /// </summary>
        public bool FlagInitialUpdated { get; set; }
        /// <summary>
        /// Null until a download has finished for this entity.
        /// </summary>
        public DateTime? LastUpdated { get; set; }
        /// <summary>
        /// @"Unitialized = 0, InProgress = 1, InCompleted = 2, Completed = 3";
        /// </summary>
        public int? DownloadStatus { get; set; }
    }
}
