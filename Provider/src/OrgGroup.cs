/*
 * Describes a group within a site, with its colour and an optional term, program category, SptId
 * and session. Its string primary key is formatted as "SiteId_Id" from the private keyFormat field
 * by the Id and SiteId setters, once both are nonzero.
 */
using SQLite;

namespace Provider
{
    public class OrgGroup
    {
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
        public string Name { get; set; }
        public string Color { get; set; }
        /// <summary>
        /// All four scope ids are nullable, so a group can leave any of them unset.
        /// </summary>
        public int? TermId { get; set; }
        public int? ProgramCategoryId { get; set; }
        public int? SptId { get; set; }
        public int? SessionId { get; set; }
        public bool IsActive { get; set; }
        public string UpdatedOn { get; set; }
    }
}
