/*
 * Builds the home screen as a grid of tiles, one per action label the signed-in user is permitted
 * to use, and routes a tile tap to its destination. GetGrid reads the user's permissions, checks
 * each label in the actions array against allowedFunctions, and lays out an image button plus a
 * caption for each match. Every button shares OnClickedCommand, which passes the label to
 * GetNavigationPage and then acts on the type of the result. It pushes a page, opens a web view
 * after a web sign-in, or shows an action sheet built from label/target pairs. The page turns
 * padding on in the shared App.GlobalLayout only while it is visible.
 */
using Provider.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using System.Windows.Input;
using System.Threading.Tasks;
using System.IO;
using Provider.Pages.Booking;
using Provider.Pages.Booking.Express.ExistingChild;
using Provider.MissingSignature;

namespace Provider
{
    public partial class MainPage : ContentPage, ILockable
    {

        /// <summary>
        /// Tile labels in display order. The position of each entry is also the index used by the
        /// constructor's permission map, GetNavigationPage and GetImageSource, so inserting or
        /// reordering an entry must be mirrored in all three.
        /// </summary>
        private readonly String[] actions = new String[] {   AppResources.labelDriverPickup,
                                                    AppResources.labelSignIn,
                                                    AppResources.labelSignOut,
                                                    AppResources.labelDriverDelivery,
                                                    AppResources.labelClockInOut,
                                                    AppResources.labelDailySummary,
                                                    AppResources.labelHeadCount,
                                                    AppResources.labelAddNotes,
                                                    AppResources.labelBooking,
                                                    AppResources.labelMissingSignature,
                                                    AppResources.labelChildInfo,
                                                    AppResources.labelStaff,
                                                    AppResources.labelOscar,
                                                    AppResources.labelData,
                                                    AppResources.labelSetting,
                                                    AppResources.labelSmsEmergency};


        /// <summary>
        /// Maps each tile label to the permission names that unlock it; a tile is shown when the
        /// user holds at least one of them.
        /// </summary>
        private readonly Dictionary<String, String[]> allowedFunctions;


        public bool IsLockAllowed { get => true; }

        public MainPage()
        {
            // Keys are the localized label strings themselves, so they must differ from one
            // another or the collection initializer throws on the duplicate key. Driver pickup and
            // driver delivery both need ChildPickup, booking opens for any of three booking
            // permissions, and missing signature opens for either SignIn or SignOut.
            allowedFunctions = new Dictionary<string, string[]> {
                { actions[0] , new string[] { UserPermissionOption.ChildPickup} },
                { actions[1] , new string[] { UserPermissionOption.SignIn} },
                { actions[2] , new string[] { UserPermissionOption.SignOut} },
                { actions[3] , new string[] { UserPermissionOption.ChildPickup} },
                { actions[4] , new string[] { UserPermissionOption.ClockInOut} },
                { actions[5] , new string[] { UserPermissionOption.DailySummary} },
                { actions[6] , new string[] { UserPermissionOption.HeadCount} },
                { actions[7] , new string[] { UserPermissionOption.AddNotes} },
                { actions[8] , new string[] { UserPermissionOption.BookingRegular, UserPermissionOption.BookingExpress, UserPermissionOption.BookingManager} },
                { actions[9] , new string[] { UserPermissionOption.SignIn, UserPermissionOption.SignOut } },
                { actions[10] , new string[] { UserPermissionOption.ChildManagement} },
                { actions[11] , new string[] { UserPermissionOption.Staff} },
                { actions[12] , new string[] { UserPermissionOption.Oscar} },
                { actions[13] , new string[] { UserPermissionOption.Data} },
                { actions[14] , new string[] { UserPermissionOption.Settings} },
                { actions[15] , new string[] { UserPermissionOption.SmsEmergency} }
            };

            App.GlobalLayout.IsStatusVisible = true;

            InitializeComponent();

            // Forces a data submission check every time a home page is constructed.
            DataSubmission.Instance.Check(DataSubmission.Action.FORCE_CHECK);
            NavigationPage.SetHasNavigationBar(this, false);

            // Replaces the XAML content with the generated tile grid. Tiles reflect the
            // permissions as read here, so a permission change shows only when GetGrid runs again.
            Content = GetGrid();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Padding on the shared layout is on only while this page is on screen and is turned
            // off again in OnDisappearing, so other pages get the layout without it.
            App.GlobalLayout.HasPadding = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.GlobalLayout.HasPadding = false;
        }

        public Grid GetGrid()
        {
            Grid grid = new Grid()
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(15, 10, 15, 50),
                RowSpacing = GetRowSpacing(),
                ColumnSpacing = GetColumnSpacing(),
                BackgroundColor = Color.FromHex("#E5E5E5")
            };


            // Permissions are fetched once per grid build and then scanned again for every label
            // below.
            UserBLL userBLL = new UserBLL();
            IList<Permission> allowedRequestList = userBLL.GetPermissions(App.CurrentUser.Id);

            // Rows 0 and 1 hold the logo (a 1.2-star row plus a fixed 20-unit row). Tile rows
            // start at row 2: three equal rows on phones and a fourth on tablets, each with four
            // tiles.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.2, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            if (Device.Idiom.Equals(TargetIdiom.Tablet))
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            }

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });


            // The right and bottom arguments are exclusive, so the logo spans columns 1 and 2 and
            // rows 0 and 1.
            grid.Children.Add(GetLogo(), 1, 3, 0, 2);

            // Four tiles per row, matching the four star columns defined above.
            int maxColumnSize = 4;
            // Tiles start at row 2, column 0.
            int row = 2, column = 0;

            // Labels are visited in array order, so placement follows that order and skipped
            // labels leave no gaps. For example, if the user lacks only the first label's
            // permission, the sign-in tile lands at row 2, column 0.
            foreach (string actionString in actions)
            {
                string[] allowedRequest = allowedFunctions[actionString];

                foreach (Permission permission in allowedRequestList)
                {
                    if (allowedRequest.Contains(permission.Name))
                    {
                        FileImageSource imgSource = new FileImageSource
                        {
                            File = GetImageSource(actionString)
                        };

                        // Each tile stacks an image button over its caption. The button's
                        // CommandParameter is the label itself, which is how OnClickedCommand
                        // learns which tile was tapped.
                        StackLayout stackLayout = new StackLayout
                        {
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.Center,
                            Children = {
                                new CustomButton
                                {
                                    BackgroundColor = Color.FromHex("#F2F2F2"),
                                    CornerRadius = GetButtonRadius(),
                                    VerticalOptions = LayoutOptions.Start,
                                    HorizontalOptions = LayoutOptions.Center,
                                    ImageSource = imgSource,
                                    Padding = GetButtonPadding(),
                                    WidthRequest = GetButtonImageWidth(),
                                    HeightRequest = GetButtonImageHeight(),
                                    CommandParameter = actionString,
                                    Command = OnClickedCommand
                                },
                                new Label
                                {
                                    Text = actionString,
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.End,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    FontSize = GetButtonNameSize()
                                }
                            }
                        };
                        // Grid.Children.Add takes (view, column, row).
                        grid.Children.Add(stackLayout, column, row);
                        // Advances one column and wraps to column 0 of the next row after four
                        // tiles; for example, the fifth placed tile lands at row 3, column 0.
                        column++;

                        if (column >= maxColumnSize)
                        {
                            column = 0;
                            row++;
                        }

                        // Leaves the permission loop after the first match, so a label unlocked by
                        // several of the user's permissions, such as booking, still yields one
                        // tile.
                        break;
                    }
                }
            }

            return grid;
        }

        private View GetEmptyLayout()
        {
            return new StackLayout();
        }

        /// <summary>
        /// The logo keeps its proportions via AspectFit while filling the two-row, two-column span
        /// given in GetGrid.
        /// </summary>
        private View GetLogo()
        {
            StackLayout layout = new StackLayout {
                VerticalOptions = LayoutOptions.Fill, 
                HorizontalOptions = LayoutOptions.Fill,
                Children = {
                    new Image
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Aspect = Aspect.AspectFit,
                        Source = ImageSource.FromFile("jalmedex_logo.png")
                    }
                }
            };

            return layout;
        }

        /// <summary>
        /// Each button sizing helper returns a smaller value on phones and a larger one for every
        /// other idiom: padding 5 versus 15, and image size 45 versus 80.
        /// </summary>
        private Thickness GetButtonPadding()
        {
            if (Device.Idiom.Equals(TargetIdiom.Phone))
            {
                return new Thickness(5, 5, 5, 5);
            }

            return new Thickness(15, 15, 15, 15);
        }
        private double GetButtonImageWidth()
        {
            if (Device.Idiom.Equals(TargetIdiom.Phone))
            {
                return 45;
            }

            return 80;
        }
        private double GetButtonImageHeight()
        {
            if (Device.Idiom.Equals(TargetIdiom.Phone))
            {
                return 45;
            }

            return 80;
        }

        private double GetButtonNameSize()
        {
            if (Device.Idiom.Equals(TargetIdiom.Phone))
            {
                return Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            }

            return Device.GetNamedSize(NamedSize.Micro, typeof(Label)); ;
        }

        // 5 for phone 10 for tablet
        private int GetButtonRadius()
        {
            if (Device.Idiom.Equals(TargetIdiom.Phone))
            {
                return 5;
            }

            return 10;
        }

        /// <summary>
        /// Grid gaps are 10 between rows and 5 between columns on phones, and 20 for both
        /// elsewhere.
        /// </summary>
        private double GetRowSpacing()
        {
            if (Device.Idiom.Equals(TargetIdiom.Phone))
            {
                return 10;
            }

            return 20;
        }
        private double GetColumnSpacing()
        {
            if (Device.Idiom.Equals(TargetIdiom.Phone))
            {
                return 5;
            }

            return 20;
        }

        /// <summary>
        /// Resolves a tile label to a destination that the click handler tells apart by type: a
        /// page instance, a URL string, or an array of alternating label and target entries for an
        /// action sheet. Targets inside pairs may be pages, URL strings, or nested arrays naming a
        /// page class plus constructor arguments for LoadSelectedPage. Labels not listed fall
        /// through to an empty string. Only the emergency branch awaits anything.
        /// </summary>
        private async Task<Object> GetNavigationPage(string action)
        {
            if (actions[0].Equals(action))
            {
                // Each target here is a class name followed by the mode string passed to that
                // page's constructor; for example, choosing the pickup label opens
                // DriverRollSheetPage with "Pickup Sign In".
                return new Object[]
                {
                        AppResources.labelPickup,
                        new Object[] { "DriverRollSheetPage", "Pickup Sign In" },
                        AppResources.labelDropOff,
                        new Object[] { "DriverRollSheetPage", "Pickup Sign Out" },
                        AppResources.labelHeadCount,
                        new Object[] { "HeadCountHistoryPage", "Pickup Sign Out" }
                };
            }
            else if (actions[1].Equals(action))
            {
                return new ProgramPage("Sign In");
            }
            else if (actions[2].Equals(action))
            {
                return new ProgramPage("Sign Out");
            }
            else if (actions[3].Equals(action))
            {
                // Same shape as driver pickup, but the mode strings select drop-off behaviour.
                return new Object[]
                {
                        AppResources.labelPickup,
                        new Object[] { "DriverRollSheetPage", "Drop Off Sign In" } ,
                        AppResources.labelDropOff,
                        new Object[] { "DriverRollSheetPage", "Drop Off Sign Out" } ,
                        AppResources.labelHeadCount,
                        new Object[] { "HeadCountHistoryPage", "Drop Off Sign Out" }
                };
            }
            else if (actions[4].Equals(action))
            {
                return new ClockInOutPage();
            }
            else if (actions[5].Equals(action))
            {
                return new DailySummaryHolderPage();
            }
            else if (actions[6].Equals(action))
            {
                return new HeadCountHistoryPage("Sign Out");
            }
            else if (actions[7].Equals(action))
            {
                // These targets are page instances created up front, so both note pages are
                // constructed even though only the chosen one is pushed.
                return new Object[]
                {
                    AppResources.labelChildNotes ,
                    new ChildNotePage(),
                    AppResources.labelSiteNotes,
                    new SiteNotesPage()
                };
            }
            else if (actions[8].Equals(action))
            {
                // A String[] of label/link pairs; the click handler casts it to Object[], which
                // array covariance permits.
                return new String[]
                {       AppResources.labelBookingRegular,
                        Constants.LinkBookingRegular,
                        AppResources.labelBookingExpress,
                        Constants.LinkBookingExpress,
                        AppResources.labelBookingManager,
                        Constants.LinkBookingManager
                };
            }
            else if (actions[9].Equals(action))
            {
                return new ParentListPage();
            }
            else if (actions[10].Equals(action))
            {
                return new ChildManagementPage();
            }
            else if (actions[11].Equals(action))
            {
                // A lone string is treated as a URL to open in a web view.
                return Constants.LinkRosterStaff;
            }
            else if (actions[12].Equals(action))
            {
                return new String[]
                {
                        AppResources.labelOscarTracking,
                        Constants.LinkOscarForms,
                        AppResources.labelOscarReview,
                        Constants.LinkOscarReview
                };
            }
            else if (actions[13].Equals(action))
            {
                return new DownloadPage();
            }
            else if (actions[14].Equals(action))
            {
                return new SettingPage();
            }
            else if (actions[15].Equals(action))
            {
                // Queries the children of all programs for the device's current date with no
                // filter applied, so that the emergency SMS page receives every child currently on
                // site.
                DailySummaryBLL dailySummaryBLL = new DailySummaryBLL();

                ProgramModel programModel = new ProgramModel
                {
                    Id = ProgramModel.ALLPROGRAMS_ID
                };

                ObservableCollection<ChildSummaryViewModel> list = await dailySummaryBLL.GetChildrenSummary(programModel, DateTimeCenter.GetDeviceDate(), new DailySummaryBLL().GetFilter(AppResources.filterNoFilter));

                // A child is kept when any of its attendance records has a roll-call status that
                // RollCallStatus.IsOnSite accepts; records with no status count as not on site.
                var onSiteChildren = list.Where(x => x.AttendanceModelList.Where(y => y.RollCallStatus.HasValue ? RollCallStatus.IsOnSite(y.RollCallStatus.Value) : false).Count() > 0).Select(x => x.ChildModel);

                return new SmsNotificationPage(SmsNotification.Type.NotifyEmergency, onSiteChildren.ToList());
            }

            return "";
        }

        /// <summary>
        /// The getter builds a new Command on each read. Each tile reads it once, so every button
        /// holds its own instance with the same handler. All handling runs inside
        /// App.GlobalLayout.PreventMultiClicking, applied to the page content.
        /// </summary>
        private ICommand OnClickedCommand { get => new Command<string>(async (string param) =>
        {
            await App.GlobalLayout.PreventMultiClicking(Content, async () =>
            {
                var result = await GetNavigationPage(param);

                if (result is ContentPage)
                {
                    await Navigation.PushAsync(result as ContentPage);
                }
                else if (result is TabbedPage)
                {
                    await Navigation.PushAsync(result as TabbedPage);
                }
                else if (result is String)
                {
                    // Every web destination is preceded by an awaited UserBLL.WebSignIn before the
                    // WebViewPage is pushed.
                    await new UserBLL().WebSignIn();

                    await Navigation.PushAsync(new WebViewPage(result as String));
                }
                else if (result is System.Array)
                {
                    Object[] resultArray = (Object[])result;

                    // Collects only the even-indexed entries, the labels, into a half-length
                    // array; for example, six entries give labels from indices 0, 2 and 4 stored
                    // at 0, 1 and 2. This local array hides the class field of the same name.
                    string[] actions = new String[resultArray.Length / 2];
                    for (int i = 0; i < resultArray.Length; i = i + 2)
                    {
                        if (i == 0)
                        {
                            actions[i] = (String)resultArray[i];
                        }
                        else
                        {
                            actions[i / 2] = (String)resultArray[i];
                        }
                    }

                    // Shows the labels with a cancel button and no destructive button; a null or
                    // empty choice ends the handler.
                    var action = await DisplayActionSheet(AppResources.alertAction,AppResources.alertCancel, null, actions);

                    if (!String.IsNullOrEmpty(action))
                    {
                        // Finds the chosen label among the even entries and takes the entry after
                        // it as its target.
                        for (int i = 0; i < resultArray.Length; i = i + 2)
                        {
                            if (action.Equals(resultArray[i]))
                            {
                                var selectAction = resultArray[i + 1];

                                // Express booking is checked before the target's type, so its link
                                // from GetNavigationPage is not opened directly. A second sheet
                                // instead offers a new-parent web booking or the in-app
                                // existing-child booking page.
                                if (action.Equals(AppResources.labelBookingExpress))
                                {
                                    string[] actionsBookingExpress = new String[]
                                    {
                                        AppResources.ActionNewParentExpressBooking,
                                        AppResources.ActionExistingChildBooking
                                    };

                                    var actionBookingExpress = await DisplayActionSheet(AppResources.labelBookingExpress, AppResources.alertCancel, null, actionsBookingExpress);

                                    if (!String.IsNullOrEmpty(actionBookingExpress) )
                                    {
                                        if(AppResources.ActionNewParentExpressBooking.Equals(actionBookingExpress))
                                        {
                                            await new UserBLL().WebSignIn();

                                            await Navigation.PushAsync(new WebViewPage(Constants.LinkNewParentExpress));
                                        } else if (AppResources.ActionExistingChildBooking.Equals(actionBookingExpress))
                                        {
                                            await Navigation.PushAsync(new BookingExistingChildPage());
                                        }
                                    }
                                
                                }
                                else if(selectAction is String)
                                {
                                    await new UserBLL().WebSignIn();

                                    await Navigation.PushAsync(new WebViewPage(selectAction as String));
                                }
                                else if (selectAction is ContentPage)
                                {
                                    await Navigation.PushAsync(resultArray[i + 1] as ContentPage);
                                }
                                else if (selectAction is Object[])
                                {
                                    // The first element is a class name and the rest become
                                    // constructor arguments; a one-element array passes null as
                                    // the parameters.
                                    var selectActionResults = selectAction as Object[];
                                    var selectClass = selectActionResults[0] as String;

                                    await LoadSelectedPage(selectClass, selectActionResults.Count() <= 1 ? null : selectActionResults.Skip(1).ToArray());
                                }
                            }
                        }
                    }
                }

            });
        }); }

        /// <summary>
        /// Builds a page from its class name, passing the first parameter as the mode string;
        /// unknown names do nothing. Both known cases need a non-null parameters array with at
        /// least one element.
        /// </summary>
        private async Task LoadSelectedPage(String className, Object[] parameters)
        {
            switch (className)
            {
                case "DriverRollSheetPage":
                    await Navigation.PushAsync(new DriverRollSheetPage((String)parameters[0]));
                    break;
                case "HeadCountHistoryPage":
                    await Navigation.PushAsync(new HeadCountHistoryPage((String)parameters[0]));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Picks an icon file for each tile label by the same indices as actions; an unknown label
        /// gets an empty string.
        /// </summary>
        private String GetImageSource(String action)
        {
            if (actions[0].Equals(action))
            {
                return "ic_driver_pickup.png";
            }
            else if (actions[1].Equals(action))
            {
                return "ic_sign_in.png";
            }
            else if (actions[2].Equals(action))
            {
                return "ic_sign_out.png";
            }
            else if (actions[3].Equals(action))
            {
                return "ic_driver_dropoff.png";
            }
            else if (actions[4].Equals(action))
            {
                return "ic_roster.png";
            }
            else if (actions[5].Equals(action))
            {
                return "ic_daily_summary.png";
            }
            else if (actions[6].Equals(action))
            {
                return "ic_head_count.png";
            }
            else if (actions[7].Equals(action))
            {
                return "ic_add_note.png";
            }
            else if (actions[8].Equals(action))
            {
                return "ic_add_booking.png";
            }
            else if (actions[9].Equals(action))
            {
                return "ic_signature.png";
            }
            else if (actions[10].Equals(action))
            {
                return "ic_child_management.png";
            }
            else if (actions[11].Equals(action))
            {
                return "ic_staff.png";
            }
            else if (actions[12].Equals(action))
            {
                return "ic_renneza.png";
            }
            else if (actions[13].Equals(action))
            {
                return "ic_data.png";
            }
            else if (actions[14].Equals(action))
            {
                return "ic_setting.png";
            }
            else if (actions[15].Equals(action))
            {
                return "ic_emergency";
            }

            return "";
        }
    }
}
