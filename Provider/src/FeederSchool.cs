using System.Collections.Generic;
using SQLite;

namespace Provider
{
    /// <summary>
    /// A school the site's drivers may serve, keyed by site and online id.
    /// </summary>
    public class FeederSchool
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

        public string Name { get; set; }
        public decimal? Longitude { get; set; }
        public decimal? Latitude { get; set; }
        public string Address { get; set; }
        public string Suburb { get; set; }
        public string City { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public string PickUpLocation { get; set; }
        public bool CanPickUp { get; set; }
        public string UpdatedOn { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// A feeder school as SchoolDAL reads it (the FeederSchool columns).
    /// </summary>
    public class FeederSchoolModel : FeederSchool
    {
    }

    /// <summary>
    /// A feeder school on the driver roll sheet, with its children count and its programs or
    /// classrooms.
    /// </summary>
    public class SchoolModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ChildrenCount { get; set; }
        public IList<ProgramModel> ProgramList { get; set; }
        public IList<ClassroomModel> ClassroomList { get; set; }
    }
}
