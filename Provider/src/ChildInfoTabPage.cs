/*
 * Hosts a child's profile, medical, contact and unauthorised-pickup pages as tabs, and starts each
 * tab's data load when that tab is selected.
 */
using Xamarin.Forms;

namespace Provider
{
	public class ChildInfoTabPage : TabbedPage, ILockable
	{
		public bool IsLockAllowed => true;

		public ChildInfoTabPage(ChildModel child)
		{
			Title = string.Format(AppResources.headingChildInfo, child.DisplayName);

			var bll = new ChildBLL();

			// The child is looked up again by Id instead of using the passed model; if that lookup
			// returns null, the page has no tabs.
			ChildModel model = bll.Get(child.Id);

			if (model != null)
			{
				//pages
				var pageProfile = new ChildProfilePage(model);
				pageProfile.AutomationId = "tabProfile";
				var pageMedical = new ChildMedicalPage(model);
				pageMedical.AutomationId = "tabMedical";
				var pageContact = new ChildContactPage(model);
				pageContact.AutomationId = "tabContact";
				var pageUnAuth = new ChildUnAuthPickupPage(model);
				pageUnAuth.AutomationId = "tabUnauth";

				Children.Add(pageProfile);
				Children.Add(pageMedical);
				Children.Add(pageContact);
				Children.Add(pageUnAuth);
			}

		}

		protected override void OnCurrentPageChanged()
		{
			base.OnCurrentPageChanged();

			// The profile page needs no load call here. The medical and unauthorised-pickup pages
			// skip loading once their list has a source, while the contact page queries again on
			// every visit.
			if (CurrentPage is ChildProfilePage)
			{
			}
			else if (CurrentPage is ChildMedicalPage)
			{
				(CurrentPage as ChildMedicalPage).LoadData();
			}
			else if (CurrentPage is ChildContactPage)
			{
				(CurrentPage as ChildContactPage).LoadContacts();
			}
			else if (CurrentPage is ChildUnAuthPickupPage)
			{
				(CurrentPage as ChildUnAuthPickupPage).LoadData();
			}
		}
	}
}
