/*
 * Backs the sync and data status control. A short press merges updated attendance and then starts
 * a background upload. A long press offers a roll-call sync or a full attendance refresh. Both
 * paths check connectivity and drive App.GlobalLayout.IsLoading. After data changes,
 * OnAttendanceStatusClicked is raised on the main thread. OnComplete is raised from the background
 * upload once it finishes and the current page allows a head count.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;
namespace Provider
{
    public class DataStatusViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raised from the thread-pool task in Upload, not from the main thread, so handlers that
        /// touch the UI must marshal themselves.
        /// </summary>
        public event EventHandler OnComplete;

        private int isUploadIndicatorVisibility;

        public int IsUploadIndicatorVisibility
        {
            get
            {
                return this.isUploadIndicatorVisibility;
            }
            set
            {
                this.isUploadIndicatorVisibility = value;
                this.OnPropertyChanged("IsUploadIndicatorVisibility");
            }
        }

        private int syncAndDataStatus;

        public int SyncAndDataStatus
        {
            get
            {
                return this.syncAndDataStatus;
            }
            set
            {
                this.syncAndDataStatus = value;
                OnPropertyChanged("SyncAndDataStatus");
            }
        }

        /// <summary>
        /// isEnabled guards the background upload against running twice at once. isLongPressEnabled
        /// keeps a second action sheet from opening while one is still being handled.
        /// </summary>
        private volatile bool isEnabled = true;
        private bool isLongPressEnabled = true;

        /// <summary>
        /// Without a connection it returns before touching the loading flag. IsLoading is cleared
        /// as soon as Upload has started, while the upload itself is still running in the
        /// background.
        /// </summary>
        public ICommand OnShortPressedSyncCommand
        {
            get
            {
                    return new Command(async delegate ()
                {
                    if (!App.Instance.IsConnected())
                    {
                        return;
                    }
                  
                    App.GlobalLayout.IsLoading = true;
                    await Merge();
                    Upload();
                    App.GlobalLayout.IsLoading = false;
                });
            }
        }

        /// <summary>
        /// The flag is reset on every path that ends, so the next long press works again. A press
        /// that arrives while a sheet is open is ignored.
        /// </summary>
        public ICommand OnLongPressedSyncCommand
        {
            get {
                return new Command( async delegate ()
                {
                    if (isLongPressEnabled)
                    {
                        isLongPressEnabled = false;
                        string action = await App.Instance.MainPage.DisplayActionSheet("Action", "Cancel", null, new string[]{"Synchronize Roll Call","Refresh All Attendances"});
                        // Choosing Cancel returns the text "Cancel", which falls to the default
                        // branch. That branch does nothing beyond setting and clearing the loading
                        // flag. Connectivity is checked only after a choice is made.
                        if (action != null)
                        {
                            App.GlobalLayout.IsLoading = true;
                            if (!App.Instance.IsConnected())
                            {
                                App.GlobalLayout.IsLoading = false;
                                isLongPressEnabled = true;
                                return;
                            }
                            switch (action)
                            {
                                case "Synchronize Roll Call":
                                    if(! await App.Instance.MainPage.DisplayAlert(AppResources.alert, "Any precessed roll call will be updated for this device.", AppResources.alertOk, AppResources.alertCancel))
                                    {
                                        break;
                                    }
                                    await Merge();
                                    break;
                                // The downloads run in order: ChildProfile, ChildContact, Parent,
                                // Contact, then DailyAttendance. Each one runs only if the one
                                // before it succeeded, so the first failure skips the rest. The
                                // forced submission check below runs in every case. The attendance
                                // event is raised only if DailyAttendance succeeded.
                                case "Refresh All Attendances":
                                    int siteId = Settings.CurrentSiteId;
                                    bool isSucceed = await DataDownload.Instance.PullData(DataDownload.DownloadType.ChildProfile, siteId);
                                    if (isSucceed)
                                    {
                                        isSucceed = await DataDownload.Instance.PullData(DataDownload.DownloadType.ChildContact, siteId);
                                    }
                                    if (isSucceed)
                                    {
                                        isSucceed = await DataDownload.Instance.PullData(DataDownload.DownloadType.Parent, siteId);
                                    }
                                    if (isSucceed)
                                    {
                                        isSucceed = await DataDownload.Instance.PullData(DataDownload.DownloadType.Contact, siteId);
                                    }
                                    if (isSucceed)
                                    {
                                        bool isComplete = await DataDownload.Instance.PullData(DataDownload.DownloadType.DailyAttendance, siteId);
                                        if (isComplete)
                                        {
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                OnAttendanceStatusClicked?.Invoke(this,new EventArgs());
                                            });
                                        }
                                    }
                                    await DataSubmission.Instance.Check(DataSubmission.Action.FORCE_CHECK);
                                    break;
                                default:
                                    break;
                            }
                            App.GlobalLayout.IsLoading = false;
                        }
                        isLongPressEnabled = true;
                    }
                });
            }
        }




        /// <summary>
        /// Merges updated attendance for the current site and forces a submission check. It then
        /// notifies listeners on the main thread, because handlers may update the UI.
        /// </summary>
        private async Task Merge()
        {

            await DataDownload.Instance.MergeUpdatedAttendance(Settings.CurrentSiteId);
            await DataSubmission.Instance.Check(DataSubmission.Action.FORCE_CHECK);
            Device.BeginInvokeOnMainThread(() =>
            {
                OnAttendanceStatusClicked?.Invoke(this, new EventArgs());
            });
        }

        /// <summary>
        /// Returns at once; the work runs on a thread-pool task. When a run is already in progress,
        /// the new run exits without uploading.
        /// </summary>
        private void Upload()
        {

            Task.Run(async () =>
            {
                // Checked and set under a lock, so two presses cannot both start an upload.
                lock (this)
                {
                    if (!this.isEnabled)
                    {
                        return;
                    }
                    this.isEnabled = false;
                }
                if (await DataSubmission.Instance.CheckFromData())
                {
                   await DataSubmission.Instance.UploadAll(false);
                }
                // OnComplete is skipped only when the current page is an IAutoUploadable that does
                // not allow a head count. Any other page, or no NavigationPage at all, lets it
                // fire.
                NavigationPage navigationPage = Application.Current.MainPage as NavigationPage;
                IAutoUploadable currentPage = navigationPage?.CurrentPage as IAutoUploadable;
                if (currentPage== null || currentPage.IsHeadCountAllow)
                {
                    OnComplete?.Invoke(this, new EventArgs());
                }
                this.isEnabled = true;

            });
        }

        /// <summary>
        /// Its setter raises AttendanceStatusVisibility, because that property combines this flag
        /// with its own. Bindings to IsAllow itself are not notified.
        /// </summary>
        private bool isAllow;
        public bool IsAllow
        {
            get
            {
                return this.isAllow;
            }
            set
            {
                this.isAllow = value;
                OnPropertyChanged("AttendanceStatusVisibility");
            }
        }

        private bool attendanceStatusVisibility;
        public bool AttendanceStatusVisibility
        {
            get {
                return this.IsAllow && this.attendanceStatusVisibility;
            }
            set
            {
                this.attendanceStatusVisibility = value;
                OnPropertyChanged("AttendanceStatusVisibility");
            }
        }
        public event EventHandler OnAttendanceStatusClicked;
        public ICommand AttendanceStatusCommand
        {
            get
            {
                return new Command(delegate ()
                {
                    OnAttendanceStatusClicked?.Invoke(this, new EventArgs());
                });
            }
        }


        /// <summary>
        /// Starts in the no-sync, no-data state; the notification raised here has no subscribers
        /// yet.
        /// </summary>
        public DataStatusViewModel()
        {
            
            this.SyncAndDataStatus = (int)DataSubmission.HasSyncOrUpload.NoSyncNoData;
        }




    }
}
