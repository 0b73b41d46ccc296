/*
 * Shows one tab of a headcount: either the unaccounted or the accounted lines, as chosen by the
 * mode of the bound ShowAllHeadCountLinesViewModel. Tap handlers on each line's images take the
 * tapped HeadCountLineViewModel and pass it to the matching command on the view model. Search text
 * goes to the text-changed command. RefreshAsync reloads the data, and the temperature popup
 * receives this page. Every member assumes BindingContext is a ShowAllHeadCountLinesViewModel; any
 * other value leads to a null dereference.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider.Version1
{
    #region Headcount List
    public partial class HeadCountPage : ContentPage, IAsyncRefreshable
    {
        /// <summary>
        /// Chooses the empty-list message by mode: the unaccounted text in Unaccounted mode, the
        /// accounted text otherwise.
        /// </summary>
        public string NoDataMessage
        {
            get
            {
                var vm = this.BindingContext as ShowAllHeadCountLinesViewModel;
                if (vm.mode == ShowAllHeadCountLinesViewModel.Mode.Unaccounted)
                    return AppResources.NoMoreUnaccounted;
                else
                    return AppResources.NoMoreAccounted;
            }
        }

        /// <summary>
        /// True only when BaseBLL reports the view model's selected date as the current date for
        /// the current site.
        /// </summary>
        public bool EnabledSigning
        {
            get
            {
                BaseBLL appstateBll = new BaseBLL();
                var vm = this.BindingContext as ShowAllHeadCountLinesViewModel;

                return appstateBll.IsCurrentDate(vm.SelectedDate, Settings.CurrentSiteId);
            }
        }

        /// <summary>
        /// BindingContext is set before InitializeComponent, so bindings created from XAML resolve
        /// against the view model straight away. LoadData is started but not awaited, so loading
        /// may still be running when the constructor returns.
        /// </summary>
        public HeadCountPage(ShowAllHeadCountLinesViewModel vModel)
        {
            Title = AppResources.headingHeadCount;

            BindingContext = vModel;

            vModel.LoadData();

            InitializeComponent();
        }


        #region Event
        public async void OnTemperature(object sender, EventArgs e)
        {
            // The popup push runs inside PreventMultiClicking with the tapped image as the
            // control.
            await App.GlobalLayout.PreventMultiClicking((Image)sender, async () =>
            {

                // The direct cast throws if the image is bound to another type; a null context
                // simply ends the handler.
                var sentBy = (HeadCountLineViewModel)((Image)sender).BindingContext;

                if (sentBy == null) { return; }

                await PopupNavigation.Instance.PushAsync(new TemperaturePopupViewHc(sentBy, this, false));
            });
        }
        #endregion

        #region IRefreshable
        public async System.Threading.Tasks.Task RefreshAsync()
        {
            await (this.BindingContext as ShowAllHeadCountLinesViewModel).LoadData();
        }

        #endregion

        /// <summary>
        /// If the sender is not an Image bound to a HeadCountLineViewModel, the tap is ignored.
        /// </summary>
        private void OnUndoTapped(object sender, EventArgs e)
        {
            if (sender is Image image && image.BindingContext is HeadCountLineViewModel selected)
            {
                (this.BindingContext as ShowAllHeadCountLinesViewModel).OnUndoCommand.Execute(selected);
            }
        }

        private void OnAcceptedTapped(object sender, EventArgs e)
        {
            if (sender is Image image && image.BindingContext is HeadCountLineViewModel selected)
            {
                (this.BindingContext as ShowAllHeadCountLinesViewModel).OnAcceptCommand.Execute(selected);
            }
        }

        private void OnAbsentTapped(object sender, EventArgs e)
        {
            if (sender is Image image && image.BindingContext is HeadCountLineViewModel selected)
            {
                (this.BindingContext as ShowAllHeadCountLinesViewModel).OnAbsentCommand.Execute(selected);
            }
        }

        /// <summary>
        /// Each text change sends the new text to the view model's command.
        /// </summary>
        private void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            (this.BindingContext as ShowAllHeadCountLinesViewModel).OnTextChangedCommand.Execute(e.NewTextValue);
        }
    }
    #endregion
}
