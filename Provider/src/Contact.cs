using SQLite;

namespace Provider
{
    /// <summary>
    /// A contact (parent, secondary parent, emergency contact or pickup) at one site, keyed by site
    /// and online id. How a contact relates to a child is in ChildContact.
    /// </summary>
    public class Contact
    {
        private string key;
        private int id;
        private int siteId;

        [PrimaryKey]
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        /// <summary>
        /// Contact Id in online database
        /// </summary>
        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                // Key reads "SiteId_Id" once both are nonzero, as in Parent.
                if (value != 0 && SiteId != 0)
                {
                    Key = $"{SiteId}_{value}";
                }
            }
        }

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

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhotoName { get; set; }
        /// <summary>
        /// One of the ContactTypeEnum codes.
        /// </summary>
        public int Type { get; set; }
        public string Landline { get; set; }
        public string Office { get; set; }
        public string Mobile { get; set; }

        public string StreetNum { get; set; }
        public string Address { get; set; }
        public string Suburb { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostCode { get; set; }

        public string UpdatedOn { get; set; }
        public bool IsActive { get; set; }
    }
}
