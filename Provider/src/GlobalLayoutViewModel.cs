/*
 * Drives a shared page layout: a left header button that either opens the filter page or acts as a
 * home button, plus padding, a status bar and a loading flag, all bindable through change events.
 * SetLeftButtonAsFilter and SetLeftButtonAsHome set the button's role by storing the command and
 * raising the image and command notifications, so the view re-reads both. PreventMultiClicking
 * wraps an async action so that a view cannot start it twice and IsLoading covers the whole run.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;
using System.ComponentModel;

namespace Provider
{
    public class GlobalLayoutViewModel: INotifyPropertyChanged
    {
        /// <summary>
        /// True while the left button is in filter mode; LeftButtonImageSource reads it to pick the
        /// icon.
        /// </summary>
        bool IsFilter;
        bool leftButtonVisible;
        bool hasPadding;
        bool isStatusVisible;
        bool isLoading;
        /// <summary>
        /// Guard for FilterCommand: it is false while a FilterPage push is being awaited, so
        /// further taps during that navigation are dropped.
        /// </summary>
        bool isEnabled = true;
        public GlobalLayoutViewModel()
        {
            // Filter mode is the default. Each read of FilterCommand builds a new Command, and
            // every such command shares the same isEnabled guard.
            SetLeftButtonAsFilter(FilterCommand);
        }
        public ICommand FilterCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (isEnabled == false) return;
                    isEnabled = false;

                    await App.Current.MainPage.Navigation.PushAsync(new FilterPage());

                    isEnabled = true;
                });
            }
        }
        public bool LeftButtonVisible
        {
            get { return leftButtonVisible; }
            set
            {
                leftButtonVisible = value;
                OnPropertyChanged("LeftButtonVisible");
            }
        }

        public ImageSource LeftButtonImageSource
        {
            get
            {
                // In filter mode the icon shows whether a filter is stored, and FilterBLL is asked
                // on every read; in home mode the home icon is used.
                if (IsFilter)
                {
                    FilterBLL bLL = new FilterBLL();
                    if (bLL.HasFilter())
                    {
                        return ImageSource.FromFile(Constants.ImageHasFilter);
                    }
                    else
                    {
                        return ImageSource.FromFile(Constants.ImageNoFilter);
                    }
                }
                return ImageSource.FromFile(Constants.ImageHome);
            }
            set
            {
                // The assigned value is ignored; setting this property only raises the
                // notification, so bindings call the getter again.
                OnPropertyChanged("LeftButtonImageSource");
            }
        }

        public ICommand LeftButtonCommand { get; private set; }


        public void SetLeftButtonAsFilter(ICommand command)
        {
            IsFilter = true;
            LeftButtonVisible = true;
            LeftButtonCommand = command;
            OnPropertyChanged("LeftButtonImageSource");
            OnPropertyChanged("LeftButtonCommand");
        }

        public void SetLeftButtonAsHome(ICommand command)
        {
            IsFilter = false;
            LeftButtonVisible = true;
            LeftButtonCommand = command;
            OnPropertyChanged("LeftButtonImageSource");
            OnPropertyChanged("LeftButtonCommand");
        }

        public bool HasPadding
        {
            get { return hasPadding; }
            set
            {
                hasPadding = value;
                OnPropertyChanged("HasPadding");
            }
        }

        public bool IsStatusVisible
        {
            get { return isStatusVisible; }
            set
            {
                isStatusVisible = value;
                OnPropertyChanged("IsStatusVisible");
            }
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        public async Task PreventMultiClicking(View view, Func<Task> action)
        {
            // Runs when there is no view or the view is still enabled. A disabled view makes the
            // call return without invoking action, which is how a second tap during a run is
            // ignored.
            if (view == null || (view == null || (view != null && view.IsEnabled)))
            {
                if (view != null) view.IsEnabled = false;
                IsLoading = true;

                // The view stays disabled and IsLoading stays true for the whole awaited action.
                await action.Invoke();

                IsLoading = false;
                if (view != null) view.IsEnabled = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
