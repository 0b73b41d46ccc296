/*
 * Picks the row template for the express-booking list. A plain string, which is how the site name
 * is added, gets SiteTemplate, and a child item gets ChildTemplate. Anything else, including
 * session items, falls back to ProgramTemplate.
 */
using Xamarin.Forms;

namespace Provider.Pages.Booking.Express.ExistingChild.Utility
{
    public class ListDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SiteTemplate { get; set; }
        public DataTemplate ProgramTemplate { get; set; }
        public DataTemplate ChildTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is string)
            {
                return SiteTemplate;
            }

            if (item is Provider.Pages.Booking.Express.ExistingChild.ViewModel.ItemViewModel<ChildModel>)
            {
                return ChildTemplate;
            }

            return ProgramTemplate;
        }
    }
}
