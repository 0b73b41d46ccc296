/*
 * Lays out a grid of tappable toggle buttons, one for each item of ButtonNames, on either the
 * phone grid or the tablet grid declared in XAML. The constructor picks how many buttons fit in a
 * row from the device idiom. Assigning ButtonNames then rebuilds the grid from scratch. Each
 * button's background is bound to its item's SelectedColor. A tap flips the item's Selected flag
 * and reports the item's index through ButtonClickedAction.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Provider
{
    public partial class ButtonGroup : ContentView
    {
        /// <summary>
        /// Called after the tapped item's Selected flag has been flipped, with that item's index in
        /// ButtonNames.
        /// </summary>
        public Action<int> ButtonClickedAction;

        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Read only when the grid is rebuilt, so a new value takes effect on the next ButtonNames
        /// assignment; it must be above zero for the row wrap check.
        /// </summary>
        public int NumOfButtonPerRow
        {
            get => numOfButtonPerRow;
            set => numOfButtonPerRow = value;
        }

        public ObservableCollection<SelectableViewModel<string>> ButtonNames
        {
            get => buttonNames;
            set
            {
                buttonNames = value;

                InitialButtonGrid(value);
            }
        }

        string name;
        int numOfButtonPerRow;
        ObservableCollection<SelectableViewModel<string>> buttonNames;

        /// <summary>
        /// Chooses between the two grids declared in XAML; on any idiom other than phone or tablet
        /// it returns null.
        /// </summary>
        Grid GetPlatformGrid()
        {
            if (Device.Idiom.Equals(TargetIdiom.Phone))
                return buttonGroup_phone;
            if (Device.Idiom.Equals(TargetIdiom.Tablet))
                return buttonGroup_tablet;
            return null;
        }

        public ButtonGroup()
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                NumOfButtonPerRow = 3;
            }
            else
            {
                NumOfButtonPerRow = 5;
            }

            InitializeComponent();
        }

        void InitialButtonGrid(System.Collections.Generic.IList<SelectableViewModel<string>> buttonName)
        {
            int row = 0, column = 0;

            var platformView = GetPlatformGrid();
            platformView.Children.Clear();
            platformView.RowDefinitions.Clear();
            platformView.ColumnDefinitions.Clear();

            // Iterates ButtonNames rather than the parameter, which the setter passes as the same
            // collection.
            for (int i = 0; i < ButtonNames.Count; i++)
            {
                var frame = new Frame
                {
                    Margin = new Thickness(0, 20, 0, 0),
                    Padding = new Thickness(10),
                    HasShadow = false,
                };

                var label = new Label
                {
                    Text = ButtonNames[i].Model,
                    HorizontalTextAlignment = TextAlignment.Center,
                };

                frame.BindingContext = ButtonNames[i];
                frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(SelectableViewModel<string>.SelectedColor)));

                frame.Content = label;

                // CommandParameter carries this button's position, so the handler toggles and
                // reports the matching item.
                var gesture = new TapGestureRecognizer() 
                { 
                    CommandParameter = i,
                    Command = new Command( (object index ) => 
                    {
                        ButtonNames[(int)index].Selected = !ButtonNames[(int)index].Selected;
                        ButtonClickedAction?.Invoke((int)index);
                    })
                };
                frame.GestureRecognizers.Add(gesture);

                platformView.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                platformView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                platformView.Children.Add(frame, column, row);

                // Wraps after every numOfButtonPerRow buttons; with 3 per row, i = 2 gives (2 + 1)
                // % 3 == 0, so the fourth button starts row 1 at column 0.
                if ((i + 1) % numOfButtonPerRow == 0)
                {
                    row++;
                    column = 0;
                }
                else
                {
                    column++;
                }
            }
        }
    }
}
