/*
 * Holds a child's profile fields plus read-only values that screens can bind to and that search
 * can match. Age and IsBirthday are worked out against the site's current time from
 * DateTimeCenter, looked up by SiteId. RollCallStatus and the two driver statuses read only the
 * first entry of AttendanceList, while IsMarkedAbsent scans every entry. Source, FullAddress and
 * the other derived values are rebuilt on each read from the stored fields, and nothing is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Provider
{
    public class ChildModel : ISearchable
    {
        /// <summary>
        /// Backing field for PhotoName, which reads and writes it with no checks.
        /// </summary>
        private string photoName;

        public int Id { get; set; }
        public int SiteId { get; set; }
        public string Key { get; set; }
        public string UpdatedOn { get; set; }
        public int ParentId { get; set; }

        public ParentModel Parent { get; set; }
        public int? GenderId { get; set; }
        public string Ethnicity { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string KnownName { get; set; }
        public int? SchoolId { get; set; }
        public string SchoolName { get; set; }
        public bool? WearsGlasses { get; set; }
        public bool? HearingAid { get; set; }
        public string Instruction { get; set; }
        public bool? IsVegetarian { get; set; }
        public bool? IsGlutenFree { get; set; }
        public bool? IsImmunized { get; set; }
        public bool? IsUseEpiPen { get; set; }
        public bool? IsUseInhaler { get; set; }
        public string LanguageSpoken { get; set; }
        public bool? IsTetanusImmunised { get; set; }
        public string SwimmingCompetency { get; set; }
        public bool? AllowPhotoTag { get; set; }
        public string Year { get; set; }
        public string DoctorName { get; set; }
        public string DoctorContact { get; set; }
        public string Classroom { get; set; }
        public bool IsActive { get; set; }
        public string StreetNum { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostCode { get; set; }
        public string Suburb { get; set; }
        public string FullAddress
        {
            get
            {
                // The parts are passed in the order street number, address, suburb, city, country,
                // postcode, and StringHelper.GetAddress builds the text from them.
                return StringHelper.GetAddress(new string[] { StreetNum, Address, Suburb, City, Country, PostCode });
            }
        }

        public int? Age
        {
            get
            {
                // Without DOB the age is null; otherwise ChildExtensions.GetAge compares DOB with
                // the site's current time for SiteId.
                if (DOB.HasValue)
                {
                    return ChildExtensions.GetAge(DateTimeCenter.GetSiteTime(SiteId), DOB.Value);
                }
                return null;
            }
        }
        public string PhotoName
        {
            get
            {
                return photoName;
            }
            set
            {
                photoName = value;
            }

        }
        public DateTime? DOB { get; set; }
        public List<AttendanceModel> AttendanceList { get; set; }
        public bool HasChildNote { get; set; }

        /// <summary>
        /// Missing names become empty, so a child with only FirstName "Ann" shows "Ann ". The name
        /// is made from FirstName and LastName, so a value set here is not kept.
        /// </summary>
        public string DisplayName {
            get { return string.Format("{0} {1}", FirstName ?? string.Empty, LastName ?? string.Empty); }
            set { }
        }

        public string ParentName {
            get {
                // Without a linked Parent object the name is empty even when ParentId is set,
                // because ParentId alone is never looked up here.
                if (this.Parent != null)
                    return this.Parent.DisplayName;
                return string.Empty;
            }
        }

        public string DisplayGender
        {
            get
            {
                // GenderId 13 gives GenderType.Male and 14 gives GenderType.Female; null or any
                // other id gives an empty string.
                switch (GenderId)
                {
                    case 13:
                        return GenderType.Male;
                    case 14:
                        return GenderType.Female;
                    default:
                        return "";
                }
            }
        }

        public Xamarin.Forms.ImageSource Source
        {
            get
            {
                // With a photo name, the image is read from the local child-profile media path
                // built by MediaStorage; a null or empty PhotoName falls back to the stock profile
                // thumbnail from Constants.
                if (!string.IsNullOrEmpty(PhotoName))
                {
                    return Xamarin.Forms.ImageSource.FromFile(MediaStorage.GetLocalFilePath(MediaStorage.Type.ChildProfile, PhotoName));
                }
                else
                {
                    return Constants.ResProfileThumbnail;
                }
            }
        }

        public bool IsBirthday {
            get {
                // Only day and month are compared with the site's current date, so the birth year
                // is ignored and a 29 February birthday only matches in leap years; no DOB gives
                // false.
                if(DOB.HasValue) {
                    var day =  DOB.Value.Day;
                    var month = DOB.Value.Month;

                    var now = DateTimeCenter.GetSiteDate(SiteId);
                    return day == now.Day && month == now.Month;
                }
                return false;
            }
        }

        public bool IsMarkedAbsent {
            get {
                // Every attendance entry is checked, and any entry with IsMarkedAbsent true gives
                // true; entries whose flag is null count as not absent.
                foreach(AttendanceModel item in AttendanceList) {
                    if (item.IsMarkedAbsent.HasValue)
                    {
                        if(item.IsMarkedAbsent.Value) {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public int RollCallStatus {
            get {
                // Only the first attendance entry is read, and a null or empty list or a null
                // status gives 0; DriverPickupStatus and DriverDeliveryStatus below follow the
                // same rule.
                var attendance  = this.AttendanceList?.FirstOrDefault();
                if(attendance != null)
                {
                    if(attendance.RollCallStatus.HasValue)
                    {
                        return attendance.RollCallStatus.Value;
                    }
                }
                return 0;
            }
        }

        public int DriverPickupStatus {
            get {
                var attendance  = this.AttendanceList?.FirstOrDefault();
                if (attendance != null) {
                    if (attendance.PickupStatus.HasValue) {
                        return attendance.PickupStatus.Value;
                    }
                }
                return 0;
            }
        }

        public int DriverDeliveryStatus {
            get {
                var attendance  = this.AttendanceList?.FirstOrDefault();
                if(attendance != null)
                {
                    if(attendance.DeliveryStatus.HasValue)
                    {
                        return attendance.DeliveryStatus.Value;
                    }
                }
                return 0;
            }
        }

        public string DOBStr
        {
            get {
                if(!DOB.HasValue) {
                    return string.Empty;
                }
                // "d" is the short date pattern of the current culture, so the text differs
                // between devices with different culture settings.
                return DOB.Value.ToString("d");
            }
        }

        public string NewChildFlagImage {
            get {
                // A new AttendanceBLL is made on every read, and GetNewChildFlagImage picks the
                // image from the whole attendance list.
                AttendanceBLL attendanceBLL = new AttendanceBLL();
                return attendanceBLL.GetNewChildFlagImage(this.AttendanceList);
            }
        }

        public bool? HasUnauthorized { get; set; }
        public bool? HasMedical { get; set; }
        public string Medical { get; set; }

        public bool Contains(string word) {
            // Both names are lower-cased but word is used as given, so a word with upper-case
            // letters never matches; a match anywhere inside either name counts, and KnownName is
            // not searched.
            if (FirstName.ToLower().Contains(word) || LastName.ToLower().Contains(word))
                return true;
            return false;
        }
    }
}
