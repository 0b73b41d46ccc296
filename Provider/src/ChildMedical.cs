/*
 * Stores one medical condition for a child, with symptoms, severity, medication, treatment and
 * doctor details, under a composite "SiteId_Id" primary key. Each of the two setters checks the
 * other value, so the key is built by whichever arrives second.
 */
using SQLite;

namespace Provider
{
    public class ChildMedical
    {
        private string key;
        /// <summary>
        /// ChildMedical Id in online database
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
                // Both SiteId and Id must be nonzero before the key exists, for example 6 and 40
                // give "6_40".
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
                // Reads Id through its property, which returns the stored field; if Id is still
                // zero this returns without touching Key.
                if (value != 0 && Id != 0)
                {
                    Key = $"{value}_{Id}";
                }
            }
        }
        /// <summary>
        /// Indexed so that all conditions of one child can be fetched without a table scan.
        /// </summary>
        [Indexed]
        public int ChildId { get; set; }
        public string Name { get; set; }
        public string Symptoms { get; set; }
        public string Severity { get; set; }
        public string Description { get; set; }
        public string MedicationDesc { get; set; }
        public string Treatment { get; set; }
        public string TreatmentDesc { get; set; }
        public string DoctorName { get; set; }
        public string DoctorContact { get; set; }
        public string UpdatedOn { get; set; }
        public bool IsActive { get; set; }
    }
}
