/*
 * Fills the container layout with a selectable list of programs for a given action and date,
 * filtered by the FilterViewModel's basic and group settings. LoadData fetches the programs and
 * picks a layout from where the action is taken: on-site shows header bars plus program and
 * session rows, while pickup or delivery shows one row per program. Each row is a ProgramItemView
 * bound to a ProgramViewModel. Tapping a row runs OnTapped, which clears every selection, marks
 * the tapped row and reports its model to ActionResult. GetUpdatedProgram marks the row that
 * matches a given model after a load.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider.Filter
{
    public partial class ProgramView : ContentView
    {
        /// <summary>
        /// Receives the tapped row's model; if it is null, a tap only changes which row is
        /// selected.
        /// </summary>
        public IActionResult ActionResult;

        public FilterModel Filter;

        public ICommand OnTapped => new Command((obj) =>
        {
            // Clearing every row first keeps at most one row selected; any child whose context is
            // not a ProgramViewModel is skipped.
            foreach (View controll in container.Children)
            {
                if (controll.BindingContext is ProgramViewModel viewModel)
                {
                    viewModel.IsSelected = false;
                }
            }

            if (obj is ProgramViewModel programViewModel)
            {
                programViewModel.IsSelected = true;
                ActionResult?.OnActionResult(this, programViewModel.Model);
            }
        });

        public ProgramView()
        {
            InitializeComponent();
        }

        public async System.Threading.Tasks.Task LoadData(string actionName, DateTime selectedDate, FilterViewModel filter)
        {
            // Clearing first makes each call replace the earlier rows instead of adding to them,
            // and it drops the previous selection because new view models are built.
            container.Children.Clear();
            var programBLL = new ProgramBLL();
            // Only Basic and Group are passed on from the FilterViewModel.
            var programModelList = await programBLL.GetWithChildOnSiteList(actionName, selectedDate, new FilterModel
            {
                Basic = filter.Basic,
                OrgGroup =  filter.Group
            });

            var rollCallBLL = new RollCallBLL();
            // This value decides the layout below; if the list is not empty and the value is none
            // of OnSite, Pickup or Delivery, the container stays empty.
            RollCallBLL.ActionTakenFrom actionTaken = rollCallBLL.GetActionTakenFrom(actionName);


            // An empty result shows one centred message label in place of rows, whatever the
            // action.
            if (programModelList.Count == 0)
            {
                container.Padding = new Thickness(10, 10, 10, 10);
                container.Children.Add(new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = AppResources.messageNoProgram
                });
            }
            else if (actionTaken.Equals(RollCallBLL.ActionTakenFrom.OnSite))
            {
                container.Padding = new Thickness(10, 10, 10, 10);
                foreach (var model in programModelList)
                {
                    AddProgramHeaderUI(model.Name);
                    // Class programs get a header but no selectable row of their own.
                    // Their sessions are still listed.
                    if (model.TypeId != (int)ProgramTypeEnum.Class)
                    {
                        var programView = new ProgramItemView();
                        var programViewModel = new ProgramViewModel(model);
                        var gesture = new TapGestureRecognizer
                        {
                            Command = OnTapped,
                            CommandParameter = programViewModel
                        };
                        programView.BindingContext = programViewModel;
                        programView.GestureRecognizers.Add(gesture);
                        container.Children.Add(programView);
                    }

                    // Sessions get their own tappable rows, even under Class programs, and each is
                    // bound to the session model.
                    foreach (var programModel in model.Sessions)
                    {
                        var programView = new ProgramItemView();
                        var programViewModel = new ProgramViewModel(programModel);

                        var gesture = new TapGestureRecognizer
                        {
                            Command = OnTapped,
                            CommandParameter = programViewModel
                        };
                        programView.BindingContext = programViewModel;
                        programView.GestureRecognizers.Add(gesture);
                        container.Children.Add(programView);
                    }
                }
            }
            else if (actionTaken.Equals(RollCallBLL.ActionTakenFrom.Pickup)|| actionTaken.Equals(RollCallBLL.ActionTakenFrom.Delivery))
            {
                container.Padding = new Thickness(10, 10, 10, 10);
                foreach (var model in programModelList)
                {
                    var programView = new ProgramItemView();
                    var programViewModel = new ProgramViewModel(model);
                    // Rows here have DisplayName set to the program name directly, which the
                    // on-site branch does not do.
                    programViewModel.DisplayName = model.Name;
                    var gesture = new TapGestureRecognizer
                    {
                        Command = OnTapped,
                        CommandParameter = programViewModel
                    };
                    programView.BindingContext = programViewModel;
                    programView.GestureRecognizers.Add(gesture);
                    container.Children.Add(programView);
                }
            }
            
        }

        /// <summary>
        /// Marks the first row matching model as selected, without clearing the other rows or
        /// calling ActionResult. Session models match on Id, TypeId and SessionName, and the
        /// passed-in model is returned. A non-session model is compared by Id and TypeId with every
        /// row, session rows included, and the row's own model is returned. Returns null when model
        /// is null or no row matches.
        /// </summary>
        public ProgramModel GetUpdatedProgram(ProgramModel model)
        {
            if (container.Children != null && model!=null)
            {
                foreach (View controll in container.Children)
                {
                    // Only ProgramItemView rows are checked, so header bars and the no-program
                    // label are passed over.
                    if(controll is ProgramItemView){
                        var viewModel = controll.BindingContext as ProgramViewModel;
                        ProgramModel m1 = viewModel.Model;
                        if (m1 is SessionModel m && model is SessionModel m2)
                        {
                            if (m2.Id.Equals(m.Id) && m2.TypeId.Equals(m.TypeId) && m2.SessionName.Equals(m.SessionName))
                            {
                                viewModel.IsSelected = true;
                                return m2;
                            }
                        }
                        else if (m1!=null && model!=null && !(model is SessionModel))
                        {
                            if (m1.Id.Equals(model.Id) && m1.TypeId.Equals(model.TypeId))
                            {
                                viewModel.IsSelected = true;
                                return m1;
                            }
                        }
                        
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a dark bar with the title in white text; it has no gesture and no ProgramViewModel,
        /// so headers cannot be selected.
        /// </summary>
        public void AddProgramHeaderUI(string title)
        {
            var containerLayout = new StackLayout
            {
                BackgroundColor = Color.FromHex("#454344"),
                Padding = new Thickness(10, 10, 10, 10)
            };
            var titleLayout = new Label
            {
                TextColor = Color.White,
                Text = title
            };
            containerLayout.Children.Add(titleLayout);
            container.Children.Add(containerLayout);
        }

    }
}
