/*
 * Stores one user's age and gender filter settings per site, keyed by "SiteId_UserId" once both
 * values are nonzero, so each user and site pair maps to a single row key.
 */
using SQLite;

namespace Provider
{
    public class BasicFilter
    {
        [PrimaryKey]
        public string Key { get; set; }
        /// <summary>
        /// A plain field rather than a property, so it is not stored as a column.
        /// </summary>
        private string keyFormat = "{0}_{1}";
        private int siteId;
        private int userId;
        public int UserId
        {
            get { return userId; }
            set
            {
                userId = value;
                if (SiteId != 0 && value != 0)
                {
                    Key = string.Format(keyFormat, SiteId, value);
                }
            }
        }
        public int SiteId
        {
            get { return siteId; }
            set
            {
                siteId = value;
                if (value != 0 && UserId != 0)
                {
                    Key = string.Format(keyFormat, value, UserId);
                }
            }
        }

        public int? FromAge { get; set; }
        public int? ToAge { get; set; }
        public int? GenderId { get; set; }
    }
}
