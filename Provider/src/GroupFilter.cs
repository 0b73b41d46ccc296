/*
 * Saves the group a user has chosen per site, in a row keyed "SiteId_UserId". The key appears only
 * once both values are nonzero, so each user and site pair maps to a single key.
 */
using SQLite;

namespace Provider
{
    public class GroupFilter
    {
        [PrimaryKey]
        public string Key { get; set; }
        private string keyFormat = "{0}_{1}";
        private int siteId;
        private int userId;
        /// <summary>
        /// A plain column, not part of the key.
        /// </summary>
        public int GroupId { get; set; }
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
    }
}
