/*
 * Drives a quick-booking screen for existing children, shown as three groups: the current site,
 * the chosen programme sessions and the chosen children. Tapping the session or children group
 * opens a MultiSelectionPage, filled either with active children from local data or with sessions
 * fetched through BookingBLL. That page reports its choices back through OnActionResult, which
 * replaces the group's items and pops the page. Each chosen item gets its own tap command that
 * removes it again. OnBooking splits the chosen sessions by TypeId and uploads regular and holiday
 * bookings separately.
 */
using Provider.BLL;
using Provider.BLL.Model.Models;
using Provider.Version1;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Provider.Pages.Booking.Express.ExistingChild.ViewModel
{
    public class BookingExistingChildViewModel : BaseViewModel, IActionResult
    {
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Groups in display order: site, sessions, then children; rebuilt by LoadData.
        /// </summary>
        public ObservableCollection<GroupViewModel<string>> Data { get; set; }
        /// <summary>
        /// The selection commands look up their list item templates here by key; it is assigned
        /// only in the two-argument constructor.
        /// </summary>
        ResourceDictionary Resources;

        /// <summary>
        /// SiteId and SiteName are captured once at construction, so a later change of
        /// App.CurrentSite does not affect bookings made from this instance.
        /// </summary>
        private int SiteId;
        private string SiteName;
        /// <summary>
        /// AllowBooking is cleared while a booking runs and restored when it ends; AllowGetSession
        /// stops overlapping session fetches.
        /// </summary>
        public bool AllowBooking { get; set; } = true;
        public bool AllowGetSession { get; set; } = true;

        public BookingExistingChildViewModel(INavigation navigation, ResourceDictionary resources)
        {
            Navigation = navigation;
            Resources = resources;
            SiteId = App.CurrentSite.Id;
            SiteName = App.CurrentSite.Name;
            LoadData();
        }

        private GroupViewModel<string> SiteGroup { get; set; }

        private GroupViewModel<string> SessionGroup { get; set; }

        private GroupViewModel<string> ChildrenGroup { get; set; }

        /// <summary>
        /// This constructor leaves Navigation and Resources unset.
        /// </summary>
        public BookingExistingChildViewModel()
        {
            SiteId = App.CurrentSite.Id;
            SiteName = App.CurrentSite.Name;
            LoadData();
        }

        /// <summary>
        /// Only the site group gets an item here; the session and children groups start empty and
        /// are filled from OnActionResult.
        /// </summary>
        private void LoadData()
        {
            Data = new ObservableCollection<GroupViewModel<string>>();
            ///////////
            //Site//
            ///////////            
            SiteGroup = new GroupViewModel<string>()
            {
                LongName = "Current Site",
                HasButton = false
            };
            SiteGroup.Add(SiteName);
            Data.Add(SiteGroup);

            ///////////
            //Program//
            ///////////
            SessionGroup = new GroupViewModel<string>()
            {
                LongName = "Programme/Session",
                HasButton = true
            };
            Data.Add(SessionGroup);

            //////////////
            //Children//
            //////////////            
            ChildrenGroup = new GroupViewModel<string>()
            {
                LongName = "Children",
                HasButton = true
            };
            Data.Add(ChildrenGroup);

            // Each getter returns a new Command, so reading the property twice gives two distinct
            // command objects.
            SessionGroup.OnTapped = OnProgramSelectionCommand;
            ChildrenGroup.OnTapped = OnChildrenSelectionCommand;
        }

        /// <summary>
        /// Opens the child picker with active children, each linked to its active parent, and with
        /// the children already in ChildrenGroup ticked.
        /// </summary>
        ICommand OnChildrenSelectionCommand
        {
            get
            {
                return new Command(
                async (object param) =>
                {
                    var page = new MultiSelectionPage<ChildModel>((DataTemplate)Resources["childListItemTemplate"]);
                    page.Title = AppResources.SelectChildren;
                    // Setting ResultAction to this routes the page's choice back to
                    // OnActionResult.
                    page.ResultAction = this;
                    page.LoadData(() =>
                    {
                        ChildBLL bll = new ChildBLL();
                        var children = bll.GetAll(isActive: true);

                        var parentDAL = new ParentDAL();
                        var parentIds = children.Select(x => x.ParentId);
                        // The parent lookup is passed the ParentId of every child, repeats
                        // included, and is limited to active parents.
                        var parents = parentDAL.GetParents(parentIds,isActive:true);

                        foreach (var child in children)
                        {
                            // A child whose parent is not among the returned active parents gets a
                            // null Parent.
                            child.Parent = parents.Where(x => x.Id == child.ParentId).FirstOrDefault();
                        }

                        // A child is ticked when ChildrenGroup already holds an item with the same
                        // Id, so reopening the picker keeps earlier choices.
                        return children.Select(x => new SelectableViewModel<ChildModel>()
                        {
                            Model = x,
                            Selected = ChildrenGroup?.Where(y => ((ItemViewModel<ChildModel>)y).Model.Id == x.Id).FirstOrDefault() != null
                        }).ToList();
                    });

                    await this.Navigation.PushAsync(page);
                });
            }
        }

        ICommand OnProgramSelectionCommand
        {
            get
            {
                return new Command(
                async (object param) =>
                {
                    App.GlobalLayout.IsLoading = true;
                    // A second tap while a fetch is still running returns here without opening
                    // another page.
                    if (AllowGetSession == false) { return; }

                    // Stays false until the page runs the loader below or the fetch fails.
                    AllowGetSession = false;
                    var page = new MultiSelectionPage<QuickBookingSessionModel>((DataTemplate)Resources["programListItemTemplate"]);
                    page.Title = "Select Programme/Session";
                    page.ResultAction = this;

                    var bookingBll = new BookingBLL();
                    // The device date is passed in, but GetQuickBookingSessions only
                    // uses the current site id.
                    var result = await bookingBll.GetQuickBookingSessions(DateTimeCenter.GetDeviceDate());
                    if (result.IsSuccess)
                    {
                        var sessions = result.Data;
                        // The loader clears the guard and the loading flag only when the page runs
                        // it.
                        page.LoadData(() =>
                        {
                            // A session is ticked when SessionGroup already holds one with the
                            // same SessionId and ProgramId. For example, session 7 of programme 2
                            // stays ticked, but session 7 of programme 3 does not.
                            var data = sessions.Select(x => new SelectableViewModel<QuickBookingSessionModel>()
                            {
                                Model = x,
                                Selected = SessionGroup?.Where(y => ((ItemViewModel<QuickBookingSessionModel>)y).Model.SessionId == x.SessionId && ((ItemViewModel<QuickBookingSessionModel>)y).Model.ProgramId == x.ProgramId).FirstOrDefault() != null
                            }).ToList();

                            AllowGetSession = true;
                            App.GlobalLayout.IsLoading = false;
                            return data;
                        });

                        await this.Navigation.PushAsync(page);
                    }
                    else
                    {
                        // On failure, the guard and the loading flag are reset here because no
                        // loader will run.
                        AllowGetSession = true;
                        App.GlobalLayout.IsLoading = false;
                        await Application.Current.MainPage.DisplayAlert(AppResources.alert, "Failed to get sessions.", AppResources.alertOk);
                    }
                });
            }
        }

        /// <summary>
        /// Chooses the group by the caller's page type and expects the result to be an IList of
        /// that page's model type.
        /// </summary>
        public async void OnActionResult<T>(object caller, T result)
        {
            if (caller is MultiSelectionPage<ChildModel>)
            {
                var data = result as IList<ChildModel>;
                // An empty choice keeps the previous group contents and, by returning before
                // PopAsync, leaves the picker open.
                if (data.Count() <= 0)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.alert, AppResources.errorNoChildrenSelected, AppResources.alertOk);
                    return;
                }

                // The whole group is replaced, so children unticked on the picker disappear from
                // the group.
                ChildrenGroup.Clear();
                data.ForEach(x =>
                {
                    // Each item's tap removes the first group item with the same child Id, which
                    // is the item itself.
                    ChildrenGroup.Add(new ItemViewModel<ChildModel>(x)
                    {
                        OnTapped = new Command(
                        (object param) =>
                        {
                            var itemToRemove = ChildrenGroup
                            .Where(item =>
                            {
                                if (((ItemViewModel<ChildModel>)item).Model.Id == x.Id)
                                    return true;
                                return false;
                            })
                            .FirstOrDefault();

                            if (itemToRemove != null)
                                ChildrenGroup.Remove(itemToRemove);
                        })
                    });

                });
                // The picker is popped only after a non-empty choice has been applied.
                await Navigation.PopAsync();
            }
            else if (caller is MultiSelectionPage<QuickBookingSessionModel>)
            {
                var data = result as IList<QuickBookingSessionModel>;
                // As with children, an empty choice is rejected and the picker stays open.
                if (data.Count() <= 0)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.alert, AppResources.errorNoProgramSelected, AppResources.alertOk);
                    return;
                }

                // The whole group is replaced, so sessions unticked on the picker disappear.
                SessionGroup.Clear();
                data.ForEach(x =>
                {
                    SessionGroup.Add(new ItemViewModel<QuickBookingSessionModel>(x)
                    {
                        OnTapped = new Command(
                        (object param) =>
                        {
                            var itemToRemove = SessionGroup
                            .Where(item =>
                            {
                                // Matches on SessionId and ProgramId, as preselection does.
                                if (((ItemViewModel<QuickBookingSessionModel>)item).Model.SessionId == x.SessionId && ((ItemViewModel<QuickBookingSessionModel>)item).Model.ProgramId == x.ProgramId)
                                    return true;
                                return false;
                            })
                            .FirstOrDefault();

                            if (itemToRemove != null)
                                SessionGroup.Remove(itemToRemove);
                        })
                    });

                });
                // Popped only after a non-empty session choice has been applied.
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Checks the children group before the session group, so with both empty only the children
        /// alert is shown.
        /// </summary>
        public ICommand OnBooking
        {
            get
            {
                return new Command(
                async (object param) =>
                {
                    App.GlobalLayout.IsLoading = true;
                    // Set false here and back to true at the end on every path, including the two
                    // validation alerts.
                    AllowBooking = false;

                    if (ChildrenGroup.Count == 0)
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.alert, "Please add children to book", AppResources.alertCancel);
                    }
                    else if (SessionGroup.Count == 0)
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.alert, "Please select programme", AppResources.alertCancel);
                    }
                    else
                    {
                        var bookingBll = new BookingBLL();
                        CommonResult<string> result = null;
                        // Every chosen child is booked into every chosen session.
                        var childIds = ChildrenGroup.Select(x => ((ItemViewModel<ChildModel>)x).Model.Id).ToArray();
                        var selected = SessionGroup.Select(x => ((ItemViewModel<QuickBookingSessionModel>)x).Model).ToList();
                        // Each session goes to the endpoint of its own TypeId; the holiday sessions
                        // are sent only when the regular ones were booked. A session of neither
                        // type is not booked.
                        if (selected.Any(x => x.TypeId == (int)ProgramTypeEnum.Regular))
                        {
                            // For example, chosen regular sessions with SessionIds 4 and 9 give
                            // sptIds [4, 9].
                            var sptIds = selected.Where(x => x.TypeId == (int)ProgramTypeEnum.Regular).Select(x => x.SessionId).ToArray();
                            result = await bookingBll.UploadQuickBooking(SiteId, childIds, sptIds);
                        }
                        if (selected.Any(x => x.TypeId == (int)ProgramTypeEnum.Holiday) && (result == null || result.IsSuccess))
                        {
                            // Only the holiday sessions are sent, as whole models.
                            var sessions = selected.Where(x => x.TypeId == (int)ProgramTypeEnum.Holiday).ToList();
                            result = await bookingBll.UploadQuickBookingHoliday(SiteId, childIds, sessions);
                        }

                        // When both uploads run, result holds the holiday outcome, and that upload
                        // only ran after the regular one succeeded. When neither runs, result is
                        // null and the failure branch is taken.
                        if (result != null && result.IsSuccess)
                        {
                            await Application.Current.MainPage.DisplayAlert(AppResources.alert, "Booking Success", AppResources.alertOk);
                        }
                        else
                        {
                            // When no upload ran, result is null, so the message ends after the
                            // dash with no error text.
                            await Application.Current.MainPage.DisplayAlert(AppResources.alert, "Booking Failed - " + result?.ErrorMessage, AppResources.alertCancel);
                        }
                    }

                    AllowBooking = true;
                    App.GlobalLayout.IsLoading = false;
                });
            }
        }
    }
}
