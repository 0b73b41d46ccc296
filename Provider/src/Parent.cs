/*
 * Holds a parent's contact details, photo, phone numbers and address as a local row, with a
 * primary key of "SiteId_Id" produced by the two setters once both are nonzero.
 */
using SQLite;

namespace Provider
{
    public class Parent
    {
        private string key;
        /// <summary>
        /// Parent Id in online database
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
                // For SiteId 2 and Id 64 the key is "2_64"; if SiteId is still zero, the key is
                // left for the SiteId setter to build.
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
        /// Indexed so that a parent row can be found from its contact id.
        /// </summary>
        [Indexed]
        public int ContactId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhotoName { get; set; }
        public string Landline { get; set; }
        public string Office { get; set; }
        public string Mobile { get; set; }
        /// <summary>
        /// A string, not a DateTime, so no date conversion happens on this column.
        /// </summary>
        public string ReviewDate { get; set; }
        public bool? HasMissingSignature { get; set; }
        public bool? IsInSubsidy { get; set; }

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
