/*
 * Lists one row for each Steps kind that has an Entity row. Each row shows the kind's title, its
 * state read from that row, and a Download button; a toolbar item downloads all of Steps. Download
 * runs the kinds in order through DataDownload.PullData for the current site, rebuilding every row
 * before and after each pull.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Provider
{
    /// <summary>
    /// The home page's Data tile: each data kind's download state and time from its Entity row,
    /// a download of one kind, and a download of all of them.
    /// </summary>
    public class DownloadPage : ContentPage, ILockable
    {
        private readonly StackLayout rowLayout = new StackLayout { Padding = 20, Spacing = 10 };

        public bool IsLockAllowed => true;

        public DownloadPage()
        {
            Title = AppResources.labelData;
            ToolbarItems.Add(new ToolbarItem
            {
                Text = AppResources.controlDownloadAll,
                Command = new Command(async () => await Download(DataDownload.Steps))
            });
            Content = new ScrollView { Content = rowLayout };
            Refresh();
        }

        private void Refresh()
        {
            var entityBLL = new EntityBLL();
            rowLayout.Children.Clear();
            // Kinds mapped to None (ChildNote, Media and ServerCommand) get no row, although
            // Download All still runs them.
            foreach (var type in DataDownload.Steps.Where(x => DataDownload.GetEntityId(x) != EntityIDEnum.None))
            {
                var entityId = DataDownload.GetEntityId(type);
                rowLayout.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                        new Label { Text = EntityType.GetType(entityId), HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center },
                        new Label { Text = GetState(entityBLL.GetStatus(Settings.CurrentSiteId, entityId)), VerticalOptions = LayoutOptions.Center },
                        new Button { Text = "Download", Command = new Command(async () => await Download(new[] { type })) }
                    }
                });
            }
        }

        private static string GetState(EntityModel entity)
        {
            // No row, or a row with no status yet, reads as not downloaded. Start reads as
            // downloading.
            if (entity == null || !entity.DownloadStatus.HasValue) return "Not downloaded";
            if (entity.DownloadStatus == (int)Constants.DownloadStatus.Start) return AppResources.messageDownloading;

            var state = ((Constants.DownloadStatus)entity.DownloadStatus.Value).ToString();
            // The time is appended only when LastUpdated is set and later than DateTime.MinValue.
            // It follows the status name, formatted with Constants.DateTimeFormat.
            if (entity.LastUpdated.HasValue && entity.LastUpdated.Value > DateTime.MinValue)
            {
                state = string.Format("{0} {1}", state, entity.LastUpdated.Value.ToString(Constants.DateTimeFormat));
            }
            return state;
        }

        /// <summary>
        /// The page is disabled while it downloads, so a second download waits for the first.
        /// Each kind's row shows it as downloading while its pull runs.
        /// </summary>
        private async Task Download(DataDownload.DownloadType[] types)
        {
            // PreventMultiClicking disables Content while a run lasts. A second request therefore
            // gets an error toast and returns without starting.
            if (!Content.IsEnabled)
            {
                ToastUtil.ShowError(AppResources.messageDownloadInProgress);
                return;
            }
            await App.GlobalLayout.PreventMultiClicking(Content, async () =>
            {
                var isSuccess = true;
                foreach (var type in types)
                {
                    // The pull is started before Refresh. PullData runs synchronously up to its
                    // first await of an incomplete task, and by then the kind's Entity row has
                    // been saved, so the first Refresh can show it.
                    var pull = DataDownload.Instance.PullData(type, Settings.CurrentSiteId);
                    Refresh();
                    // &= lets later kinds still run after a failure. Any failed kind turns the
                    // final toast into an error.
                    isSuccess &= await pull;
                    Refresh();
                }
                if (isSuccess) ToastUtil.ShowSuccess(AppResources.Success);
                else ToastUtil.ShowError("Download failed");
            });
        }
    }
}
