/*
 * Shows a searchable list of options that the caller fills by calling LoadData before any search.
 * Tapping an item hands it to ItemSelectedResult, and tapping the toolbar calls ToolBarResult with
 * a null item. Either tap then pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{

    public partial class OptionPage : ContentPage
    {
        IList<OptionViewModel> data;


        string toolBarItemName;
        public string ToolBarItemName
        {
            get { return toolBarItemName; }
            set { toolBarItemName = value; OnPropertyChanged("ToolBarItemName"); }
        }


        public IActionResult ItemSelectedResult;
        public IActionResult ToolBarResult;


        public OptionPage()
        {
            InitializeComponent();
        }


        public void LoadData(Func<IList<OptionViewModel>> loadFunction)
        {
            // The full list is kept so that clearing the search box can restore it.
            data = loadFunction();
            optionList.ItemsSource = data;
        }


        async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var typedSender = (ListView)sender;
            // Events without an item are ignored, so no callback runs and the page stays open.
            if (e.Item == null) return;

            if (ItemSelectedResult != null)
                ItemSelectedResult.OnActionResult(this, e.Item as OptionViewModel);

            await Navigation.PopAsync();

            typedSender.SelectedItem = null;
        }


        async void OnToolbarTapped(object sender, EventArgs e)
        {
            // No option is chosen here, so the callback gets null.
            if (ToolBarResult != null)
                ToolBarResult.OnActionResult<OptionViewModel>(this, null);

            await Navigation.PopAsync();
        }

		void Search_TextChanged(object sender, TextChangedEventArgs e)
		{
            if (string.IsNullOrEmpty(e.NewTextValue)) //reset
                optionList.ItemsSource = data;
            else
            {
                // Matching ignores case, and a name must contain every space-separated word; for
                // example, "ca b" matches "Cab".
                var words = e.NewTextValue.ToLower().Split(' ');

                optionList.ItemsSource = data.Where(x =>
                {
                    var found = false;
                    foreach (var word in words)
                    {
                        found = x.Name.ToLower().Contains(word);
                        if (!found) break;
                    }
                    return found;
                }).ToList();
            }
		}
	}
}
