/*
 * Drives one staff member's clock-in and clock-out button for a roster entry. The in-memory roster
 * status chooses the button label and style, and the command opens a signature popup only while
 * clocking is still possible. SignatureClocking then dispatches on that same status. Each path
 * re-reads the roster from the local store through StaffBLL and checks its stored status before
 * recording. When nothing is recorded, the signature file is deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using System.Windows.Input;
using System.Threading.Tasks;

using Provider;
using Rg.Plugins.Popup.Services;

namespace Provider
{
	public class ClockInOutViewModel:INotifyPropertyChanged
	{
		private StaffRosterModel roster;
		private string staffName;
		public ClockInOutViewModel(string staffName, StaffRosterModel roster)
		{
			this.staffName = staffName;
			this.roster = roster;
		}

		public string StaffName
		{
			get { return this.staffName; }
			set
			{
				this.staffName = value;
				this.OnPropertyChanged("StaffName");
			}
		}

		/// <summary>
		/// Uses the short time pattern of the current culture for both ends, for example "9:00 AM -
		/// 5:00 PM" under en-US.
		/// </summary>
		public string RosterTime
		{
			get { return string.Format("{0} - {1}", this.roster.StartDate.ToString("t"), this.roster.EndDate.ToString("t")); }
		}

		public string DisplayStatus
		{
			get
			{
				switch (this.roster.ClockingStatus)
				{
					case ClockInOut.Status.None:
						return AppResources.labelClockIn;
					case ClockInOut.Status.ClockedIn:
						return AppResources.labelClockOut;
					case ClockInOut.Status.ClockedOut:
						return AppResources.labelClockingClosed;
					default:
						return "";
				}
			}
		}

		/// <summary>
		/// True only when the current setting's TemperatureOption equals 1.
		/// </summary>
		public bool TemperatureEnabled
		{
			get {
				return App.CurrentSetting.TemperatureOption == 1;
			}
		}

		public Style DisplayStatusStyle
		{
			get
			{
				switch (this.roster.ClockingStatus)
				{
					case ClockInOut.Status.None:
						return (Style)Application.Current.Resources["blueBtnStyle"];
					case ClockInOut.Status.ClockedIn:
						return (Style)Application.Current.Resources["orangeBtnStyle"];
					case ClockInOut.Status.ClockedOut:
						return (Style)Application.Current.Resources["silverBtnStyle"];
					default:
						return (Style)Application.Current.Resources["silverBtnStyle"];
				}
			}
		}

		public Style DisplayDisabledStyle
		{
			get
			{
				return (Style)Application.Current.Resources["silverBtnStyle"];
			}
		}

		/// <summary>
		/// A new Command is created on every read. It does nothing once the roster is clocked out.
		/// For the None and ClockedIn statuses it pushes the same popup and passes this view model
		/// to it.
		/// </summary>
		public ICommand ClockInOutCommand
		{
			get
			{
				return new Command(async () =>
				{
                    if (this.roster.ClockingStatus.Equals(ClockInOut.Status.None))
                    {
                        await PopupNavigation.Instance.PushAsync(new ClockInOutSignaturePopup(this));
                    }
                    else if (this.roster.ClockingStatus.Equals(ClockInOut.Status.ClockedIn))
                    {
                        await PopupNavigation.Instance.PushAsync(new ClockInOutSignaturePopup(this));
                    }
                });
			}
		}

        /// <summary>
        /// Dispatches on the in-memory roster status. Any other status returns without touching the
        /// signature file.
        /// </summary>
        public async Task SignatureClocking(string filename, decimal? temperature)
        {
            switch (this.roster.ClockingStatus)
            {
                case ClockInOut.Status.None:
                    await this.SignatureClockIn(filename, temperature);
                    break;
                case ClockInOut.Status.ClockedIn:
                    await this.SignatureClockOut(filename, temperature);
                    break;
            }

        }

        /// <summary>
        /// The stored roster record, not the in-memory one, decides the outcome. If no record was
        /// downloaded, an alert is shown and the signature is deleted. If the stored status is no
        /// longer None, the signature is deleted and nothing is recorded. Otherwise StaffBLL
        /// records the clock-in with the file name and temperature.
        /// </summary>
        private async Task SignatureClockIn(string filename, decimal? temperature)
        {
            StaffBLL bll = new StaffBLL();

            IList<StaffRoster> staffRosterList = bll.GetRosterDbById(this.roster.SiteId, this.roster.Id);
            StaffRoster rosterdb = staffRosterList.FirstOrDefault();
            if (rosterdb == null)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.alert, "Looks like your today's Staff Roster data haven't been downloaded to your device yet, please go to Data screen to Download first.", AppResources.alertOk);
                MediaStorage.Delete(MediaStorage.Type.StaffSignature, filename);
                return;
            }
            var status = ClockInOut.GetStatus(rosterdb);
            if (status.Equals(ClockInOut.Status.None))
            {
                bll.SignatureClockIn(staffRosterList, filename, temperature);
            }
            else
            {
                MediaStorage.Delete(MediaStorage.Type.StaffSignature, filename);
            }
            
        }

        /// <summary>
        /// Mirrors clock-in: the stored record must exist and show ClockedIn before StaffBLL
        /// records the clock-out. Otherwise the signature file is deleted.
        /// </summary>
        private async Task SignatureClockOut(string filename, decimal? temperature)
        {
            StaffBLL bll = new StaffBLL();
            IList<StaffRoster> staffRosterList = bll.GetRosterDbById(this.roster.SiteId, this.roster.Id);
            StaffRoster rosterdb = staffRosterList.FirstOrDefault();
            var status = ClockInOut.GetStatus(rosterdb);
            if (rosterdb == null)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.alert, "Looks like your today's Staff Roster data haven't been downloaded to your device yet, please go to Data screen to Download first.", AppResources.alertOk);
                MediaStorage.Delete(MediaStorage.Type.StaffSignature, filename);
                return;
            }
            if (status.Equals(ClockInOut.Status.ClockedIn))
            {
                bll.SignatureClockOut(staffRosterList, filename, temperature);
            }
            else
            {
                MediaStorage.Delete(MediaStorage.Type.StaffSignature, filename);
            }

            
        }

        public event PropertyChangedEventHandler PropertyChanged;
		void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
