/*
 * Generic list in which tapping an item toggles its Selected flag and the OK toolbar item passes
 * the selected models to ResultAction. LoadData fills the list. Search filters only once data is
 * loaded and some model is ISearchable, and an item must match every typed word.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Provider
{
    public class MultiSelectionPage<T>:ContentPage
    {
        ListView listView;
        ObservableCollection<SelectableViewModel<T>> data;

        public IActionResult ResultAction;

        public MultiSelectionPage(DataTemplate listTemplate) {

            InitializeComponent(listTemplate);
        }

        void InitializeComponent(DataTemplate template)
        {
            var okButton = new ToolbarItem(AppResources.controlOk, null, () =>
            {
                ResultAction?.OnActionResult<IList<T>>(this, data.Where(x => x.Selected).Select(x => x.Model).ToList());
            });

            ToolbarItems.Add(okButton);

            var mainLayout = new StackLayout()
            {
                Spacing = 0
            };

            var txtSearch = new SearchBar()
            {
                Placeholder = AppResources.searchByName,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CancelButtonColor = Color.Black
            };

            listView = new ListView()
            {
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                ItemTemplate = template
            };

            listView.ItemTapped += (sender, e) => {
                var x = (SelectableViewModel<T>)e.Item;
                x.Selected = !x.Selected;
            };

            mainLayout.Children.Add(txtSearch);
            mainLayout.Children.Add(listView);

            Content = mainLayout;

            txtSearch.TextChanged += (sender, e) =>
            {
                if (data == null) return;
                if (data.Where(x => x.Model is ISearchable).Count() <= 0) return;

                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    listView.ItemsSource = data;
                }
                else
                {
                    var words = e.NewTextValue.ToLower().Split(' ');
                    listView.ItemsSource = new ObservableCollection<SelectableViewModel<T>>(data.Where(x =>
                    {
                        var containAll = true;
                        foreach (var word in words)
                        {
                            containAll = containAll && (x.Model as ISearchable).Contains(word);
                        }
                        return containAll;
                    }).ToList());
                }
            };
        }

        public void LoadData(Func<IList<SelectableViewModel<T>>> loadFunction)
        {
            data = new ObservableCollection<SelectableViewModel<T>>(loadFunction());
            
            listView.ItemsSource = data;
        }
    }
}
