/*
 * Records a child's membership in a group. Its string primary key is formatted as "SiteId_Id" by
 * the Id and SiteId setters once both are nonzero.
 */
using SQLite;

namespace Provider
{
    public class ChildOrgGroup
    {
        /// <summary>
        /// A field rather than a property, so it is not stored; both setters pass it to
        /// string.Format with the site first.
        /// </summary>
        private string keyFormat = "{0}_{1}";
        private int siteId;
        private int id;

        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                if (value != 0 && SiteId != 0)
                {
                    Key = string.Format(keyFormat, SiteId, value);
                }
            }
        }
        public int SiteId
        {
            get
            {
                return siteId;
            }
            set
            {
                siteId = value;
                if (value != 0 && Id != 0)
                {
                    Key = string.Format(keyFormat, value, Id);
                }
            }
        }

        [PrimaryKey]
        public string Key { get; set; }
        public int GroupId { get; set; }
        public int ChildId { get; set; }

        public bool IsActive { get; set; }
        public string UpdatedOn { get; set; }
    }
}
