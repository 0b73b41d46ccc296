/*
 * Links a contact to a child with the relation, pickup permission and custody details. It is
 * stored locally under a "SiteId_Id" key that appears once both parts are nonzero.
 */
using SQLite;

namespace Provider
{
    public class ChildContact
    {
        private string key;
        /// <summary>
        /// ChildContact Id in online database
        /// </summary>
        private int id;
        [PrimaryKey]
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                // When Id 12 is set before SiteId, this condition fails and the key waits; setting
                // SiteId 4 afterwards gives "4_12".
                if (value != 0 && SiteId != 0)
                {
                    Key = $"{SiteId}_{value}";
                }
            }
        }
        private int siteId;
        public int SiteId
        {
            get { return siteId; }
            set
            {
                siteId = value;
                if (value != 0 && Id != 0)
                {
                    Key = $"{value}_{Id}";
                }
            }
        }
        /// <summary>
        /// Both link columns are indexed, so a child's contacts and a contact's children can each
        /// be looked up directly.
        /// </summary>
        [Indexed]
        public int ContactId { get; set; }
        [Indexed]
        public int ChildId { get; set; }
        public string Relation { get; set; }
        public string OtherRelation { get; set; }
        /// <summary>
        /// Nullable, so an unset pickup permission stays distinct from an explicit false.
        /// </summary>
        public bool? CanPickup { get; set; }
        public string ActionOnAppear { get; set; }
        public bool IsCYFs { get; set; }
        public string CYFsInfo { get; set; }
        public bool IsInCustody { get; set; }
        public string CustodyInfo { get; set; }
        public string SocialWorkerId { get; set; }
        public bool IsActive { get; set; }
        public string UpdatedOn { get; set; }

    }
}
