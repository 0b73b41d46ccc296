/*
 * Holds a child's profile as a local row: names, photo, birth date, school, medical and dietary
 * flags, doctor, classroom and address. The Id and SiteId setters combine into a "SiteId_Id"
 * primary key once both are nonzero, in whichever order they are set. So the same server id from
 * two sites gives two rows.
 */
using SQLite;
using System;

namespace Provider
{
    public class Child
    {
        private string key;
        /// <summary>
        /// Child Id in online database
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
                // Reads SiteId, so while the site is still zero no key is made; for SiteId 2 and
                // Id 815 the key becomes "2_815".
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
        /// Indexed for finding all children of one parent.
        /// </summary>
        [Indexed]
        public int ParentId { get; set; }
        public int? GenderId { get; set; }
        public string Ethnicity { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string KnownName { get; set; }
        public string PhotoName { get; set; }
        /// <summary>
        /// Most flags and the birth date are nullable, so an unanswered question stays null rather
        /// than false or a default date.
        /// </summary>
        public DateTime? DOB { get; set; }
        public int? SchoolId { get; set; }
        public string SchoolName { get; set; }
        public bool? WearsGlasses { get; set; }
        public bool? HearingAid { get; set; }
        public string Instruction { get; set; }
        public bool? IsVegetarian { get; set; }
        public bool? IsGlutenFree { get; set; }
        public bool? IsUseInhaler { get; set; }
        public bool? IsUseEpipen { get; set; }
        public bool? IsImmunized { get; set; }
        public string LanguageSpoken { get; set; }
        public bool? IsTetanusImmunised { get; set; }
        public string SwimmingCompetency { get; set; }
        public bool? AllowPhotoTag { get; set; }
        public string Year { get; set; }
        public string DoctorName { get; set; }
        public string DoctorContact { get; set; }
        public string Classroom { get; set; }
        public string TeacherName { get; set; }
        public string StreetNum { get; set; }
        public string Address { get; set; }
        public string Suburb { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostCode { get; set; }
        /// <summary>
        /// HasNonAuthPickup, HasMedicalCondition and HasDietary are non-nullable and default to
        /// false.
        /// </summary>
        public bool HasNonAuthPickup { get; set; }

        public bool HasMedicalCondition { get; set; }
        public bool HasDietary { get; set; }

        /// <summary>
        /// Kept as a string, so ordering by this column compares text rather than dates.
        /// </summary>
        public string UpdatedOn { get; set; }
        public bool IsActive { get; set; }
    }
}
