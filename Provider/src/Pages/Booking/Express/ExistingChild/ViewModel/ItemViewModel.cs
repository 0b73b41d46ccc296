/*
 * Wraps one model object as a list row, with a settable tap command; the booking view model uses
 * it to remove that row.
 */
using Provider.Pages.Booking.Express.ExistingChild.ViewModel;
using Provider.Version1;
using System.Windows.Input;
using Xamarin.Forms;

namespace Provider.Pages.Booking.Express.ExistingChild.ViewModel
{
    public class ItemViewModel<T> : BaseViewModel
    {
        public T Model { get; set; }

        public ItemViewModel(T data)
        {
            Model = data;
        }

        public ICommand OnTapped { get; set; }
    }
}
