/*
 * Records a document attached to a child-contact link, with its type, display name and file name,
 * under a composite "SiteId_Id" primary key.
 */
using SQLite;

namespace Provider
{
    public class ChildContactDoc
    {
        private string key;
        /// <summary>
        /// ChildContactDoc Id in online database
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
                // Zero counts as unset for both parts; nothing is written to Key until the second
                // of the two nonzero values arrives.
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
        /// All three link columns are indexed, allowing lookups by link, by child or by contact
        /// alone.
        /// </summary>
        [Indexed]
        public int ChildContactId { get; set; }
        [Indexed]
        public int ChildId { get; set; }
        [Indexed]
        public int ContactId { get; set; }
        /// <summary>
        /// A plain int, so an unset type reads as 0.
        /// </summary>
        public int DocTypeId { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
        public string UpdatedOn { get; set; }
        public bool IsActive { get; set; }
    }
}
