/*
 * Records a document belonging to a child, with its type, file name and display name, stored under
 * a "SiteId_Id" key built by the setters.
 */
using SQLite;

namespace Provider
{
    public class ChildDoc
    {
        private string key;
        /// <summary>
        /// ChildDoc Id in online database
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
                // Mirrors the Id setter by putting the site first, so for SiteId 5 and Id 9 either
                // order gives "5_9".
                if (value != 0 && Id != 0)
                {
                    Key = $"{value}_{Id}";
                }
            }
        }
        /// <summary>
        /// Indexed for listing one child's documents.
        /// </summary>
        [Indexed]
        public int ChildId { get; set; }
        public int DocTypeId { get; set; }
        public string FileName { get; set; }
        public string Name { get; set; }
        public string UpdatedOn { get; set; }
        public bool IsActive { get; set; }
    }
}
