/*
 * Describes one session for one child, backed by a SessionModel and that child's attendance
 * records for it. ChildSummaryViewModel.Note walks groups of these and reads Name and Note from
 * each one. Summary builds a multi-line status text, and Note returns only the attendance
 * description.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
namespace Provider
{
    public class ChildSessionSummaryViewModel : INotifyPropertyChanged
    {
        private SessionModel session;
        private IList<AttendanceModel> attendances;

        public ChildSessionSummaryViewModel(SessionModel session, IList<AttendanceModel> attendances) {
            this.session = session;
            this.attendances = attendances;
        }

        public string Name {
            get { return this.session.SessionName; }
        }

        /// <summary>
        /// Only the first attendance record is used; an empty list gives "". Each part ends in
        /// "\n". The parts are added in this order: a marked-absent line, then status lines from
        /// RollCallBLL, then the note. SignedOut adds both the sign-in and sign-out lines,
        /// Unaccounted adds a blank line, and other statuses add nothing.
        /// </summary>
        public string Summary {
            get {
                string summary = "";
                AttendanceModel attendance = attendances.FirstOrDefault();
                if (attendance == null) {
                    return string.Empty;
                }
                if (attendance.IsMarkedAbsent.HasValue && attendance.IsMarkedAbsent.Value) {
                    summary += AppResources.textMarkedAbsent + "\n"; 
                }
                RollCallBLL bll = new RollCallBLL();
                switch (bll.GetStatus(attendance.RollCallStatus)) {
                    case RollCallBLL.Status.SignedIn:
                        summary += bll.GetOnSiteSignInTime(attendance) + "\n"; break;
                    case RollCallBLL.Status.Absent:
                        summary += bll.GetOnSiteAbsentReason(attendance) + "\n"; break;
                    case RollCallBLL.Status.SignedOut:
                        summary += bll.GetOnSiteSignInTime(attendance) + "\n"; 
                        summary += bll.GetOnSiteSignOutTime(attendance) + "\n"; break;
                    case RollCallBLL.Status.Unaccounted:
                        summary += "\n"; break;
                }
                if (!string.IsNullOrEmpty(attendance.Description)) {
                    summary += "Note : " + attendance.Description + "\n"; 
                }
                return summary;
            }
        }

        /// <summary>
        /// Returns "" when there is no attendance or no description, so callers can test the result
        /// with string.IsNullOrEmpty.
        /// </summary>
        public string Note
        {
            get
            {
                
                AttendanceModel attendance = attendances.FirstOrDefault();
                if (attendance == null)
                {
                    return string.Empty;
                }
                if (string.IsNullOrEmpty(attendance.Description)) {
                    return string.Empty;
                }
                return attendance.Description;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
