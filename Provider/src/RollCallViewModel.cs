/*
 * Presents one child in a roll call list: name, gender, photo, classroom, sign-in and sign-out
 * times, absence and no-pickup reasons, notes, temperature and status. Attendance-based values
 * come from the first entry of the child's AttendanceList. Times, absence reason and status are
 * worked out for the action name given at construction, through a new RollCallBLL on each read.
 * Every property is computed on read rather than stored, so a row reflects changes to the
 * ChildModel only when its bindings re-read.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Xamarin.Forms;

namespace Provider
{
    public class RollCallViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Same gender ids as the filter: 13 shows GenderType.Male, 14 shows GenderType.Female, and
        /// anything else shows an empty string.
        /// </summary>
        const int MaleGenderId = 13;
        const int FemaleGenderId = 14;

        private string actionName;
        
        public int Id { get; set; }
        public ChildModel Child { get; set; }
        public string DisplayName 
        {
            get
            {
                // A missing part becomes empty, so a child with only a first name gives that name
                // followed by a space.
                return string.Format("{0} {1}", Child.FirstName ?? string.Empty, Child.LastName ?? string.Empty);
            }
            set
            {
                // Made from the child's names, so a value set here is not kept.
            }
        }

        public string TemperatureIcon
        {
            get 
            { 
                // A null temperature fails the comparison, so a child without a reading gets the
                // normal icon; a reading of 37.3 or higher gets the warning icon.
                return (SignInTemperature >= 37.3m) ? "ic_action_t_warning.png" : "ic_action_t_normal.png"; 
            }
        }

        public bool IsMarkedAbsent
        {
            // Child must be non-null for this property and most of those below; only HasClass and
            // Class check for null.
            get { return Child.IsMarkedAbsent; }
        }

        public string DisplayGender
        {
            get
            {
                switch(Child.GenderId)
                {
                    case MaleGenderId:
                        {
                            return GenderType.Male;
                        }
                    case FemaleGenderId:
                        {
                            return GenderType.Female;
                        }
                    default:
                        return "";
                }
            }
        }
        public string SignInTimeStr
        {
            get
            {
                return new RollCallBLL().GetSignInTime(Child, actionName);
            }
        }

        public string SignOutTimeStr
        {
            get
            {
                return new RollCallBLL().GetSignOutTime(Child, actionName);
            }
        }

        public ImageSource Source
        {
            get
            {
                if (!string.IsNullOrEmpty(Child.PhotoName))
                {
                    return ImageSource.FromFile(MediaStorage.GetLocalFilePath(MediaStorage.Type.ChildProfile, Child.PhotoName));
                }

                return Constants.ResProfileThumbnail;
            }
        }

        public string AbsentReason
        {
            get
            {
                return new RollCallBLL().GetAbsentReason(Child, actionName);
            }
        }

        public bool HasAbsentReason
        {
            get
            {
                return new RollCallBLL().HasAbsentReason(Child, actionName);
            }
        }

        public string ChildNotes
        {
            get
            {
                // Only the first attendance entry's Description is shown, and a null
                // AttendanceList yields no notes.
                return (!HasChildNotes) ? "" : Child.AttendanceList?.Select(x => x.Description).FirstOrDefault();
            }
        }

        public bool HasChildNotes
        {
            get
            {
                var notes = Child.AttendanceList?.Select(x => x.Description).FirstOrDefault();
                return !string.IsNullOrEmpty(notes);
            }
        }

        public decimal? SignInTemperature
        {
            get
            {
                // No reading, or a reading of zero or less, is treated as absent and gives null.
                if (!HasSignInTemperature)
                {
                    return null;
                }

                return Child.AttendanceList?.Select(x => x.SignInTemperature).FirstOrDefault();
            }
        }

        public bool HasSignInTemperature
        {
            get
            {
                var temp = Child.AttendanceList?.Select(x => x.SignInTemperature).FirstOrDefault();
                // A null temperature, including one from a null AttendanceList, is not greater
                // than 0, so this returns false.
                return temp > 0;
            }
        }

        public int? RollCallStatus
        {
            get
            {
                // Null when AttendanceList is null; otherwise the first entry's status for this
                // row's action name.
                return Child.AttendanceList?.Select(x => x.RollCallStatus(actionName)).FirstOrDefault();
            }
        }

        public string NoPickupReason
        {
            get
            {
                return (!HasNoPickupReason) ? "" : Child.AttendanceList?.Select(x => x.NoPickUpReason).FirstOrDefault();
            }
        }

        public bool HasClass
        {
            get
            {
                if (Child == null) return false;
                if (string.IsNullOrEmpty(Child.Classroom)) return false;
                return true;
            }
        }

        public string Class
        {
            get
            {
                if (Child == null) return string.Empty;
                return Child.Classroom;
            }
        }

        public bool HasNoPickupReason
        {
            get
            {
                var nopickup = Child.AttendanceList?.Select(x => x.NoPickUpReason).FirstOrDefault();
                return !string.IsNullOrEmpty(nopickup);
            }
        }

        public RollCallViewModel(ChildModel model, string actionName)
        {
            Child = model;
            // Kept for the RollCallBLL calls and for RollCallStatus, whose results depend on the
            // action.
            this.actionName = actionName;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
