/*
 * Lists contacts who must not collect a child, marks those who have custody documents, and opens
 * those documents when a contact is tapped. LoadData is called by the hosting tab page and only
 * queries while the list has no source yet, so it loads once.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace Provider
{
	public partial class ChildUnAuthPickupPage : ContentPage
	{
		public int ChildId
		{
			get
			{
				return child.Id;
			}
		}
		
		ChildModel child;
		public ChildUnAuthPickupPage(ChildModel model)
		{
			InitializeComponent();
			child = model;
		}

		public void LoadData()
		{
			if (dataList.ItemsSource == null)
			{
				var bll = new ChildBLL();

				var docs = bll.GetCustodyDocuments(child.Id, true);
				var contacts = bll.GetContactByChildId(child.SiteId, child.Id, true);

				var unAuthPickups = bll.GetContactByType(contacts, ContactType.NonAuthorisedPickup);

				var groups = new ObservableCollection<GroupViewModel<string>>();

				GroupViewModel<string> unAuthGroup = new GroupViewModel<string>()
				{
					LongName = AppResources.labelUnauthorized,
					ShortName = ""
				};

				if (unAuthPickups.Count > 0)
				{
					foreach (var contact in unAuthPickups)
					{
						// A contact is flagged when any of the child's custody documents names its
						// Id; the flag is set on the contact object itself.
						if (docs.Any(x => x.ContactId == contact.Id))
						{
							contact.HasCustodyDoc = true;
						}
						unAuthGroup.Add(contact);
					}
					groups.Add(unAuthGroup);
				}

				dataList.ItemsSource = groups;
				dataList.IsVisible = (groups.Count > 0);
			}
		}

		async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
		{
			// Acts only on a real selection; the selection is cleared at the end either way so the
			// row can be tapped again.
			if (dataList.SelectedItem != null)
			{
				var bll = new ChildBLL();

				var contact = e.Item as ContactModel;

				// Documents are fetched again for just this contact; if there are none, tapping
				// does nothing.
				var docs = bll.GetCustodyDocuments(child.Id, contact.Id);

				if (docs.Count > 0)
				{
					var page = new CustodyDocsPage(docs);
					page.Title = contact.DisplayName;
					await Navigation.PushAsync(page);
				}
			}

			dataList.SelectedItem = null;
		}
	}
}
