/*
 * Shows a popup whose XAML bindings read from the staff view model passed in.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;

namespace Provider
{
	public partial class StaffEmergencyContactPopup : PopupPage
	{
		public StaffEmergencyContactPopup (StaffViewModel vmStaff)
		{
			InitializeComponent ();
            this.BindingContext = vmStaff;
        }
	}
}
