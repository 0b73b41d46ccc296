/*
 * Shows the contacts who may collect a child, grouped into parents, emergency contacts and
 * authorised pickups, and lets permitted users add a new pickup. The hosting tab page calls
 * LoadContacts each time this tab becomes current. LoadContacts queries the child and parent
 * business layers, keeps only contacts whose CanPickup is true, and binds the non-empty groups to
 * dataList. OnAddPickup pushes an AddAuthorizePickupPage with this page as its OnAction callback,
 * and OnActionResult reloads the list when that page hands back a ContactModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
	public partial class ChildContactPage : ContentPage, IActionResult
	{
		/// <summary>
		/// Set once by the constructor; its SiteId, Id and ParentId drive every query and the new
		/// pickup's view model.
		/// </summary>
		private ChildModel child = null;
		public ChildContactPage(ChildModel model)
		{
			InitializeComponent();
			child = model;
			Title = AppResources.headingChildContact;
			NavigationPage.SetBackButtonTitle(this, "Back");

			// The Add Pickup toolbar button is only created if the current user was allowed at
			// construction; OnAddPickup checks the permission again before navigating.
			if (new UserBLL().IsAddPickupAllowed(App.CurrentUser.Id))
			{
				var item = new ToolbarItem(
					AppResources.controlAddPickup,
					"",
					() => {
						OnAddPickup();
					});

				ToolbarItems.Add(item);
			}
		}

		/// <summary>
		/// Fills groupModel and appends it to the bound collection only when there is at least one
		/// contact, so an empty section never shows a header.
		/// </summary>
		private void AddToGroup(ObservableCollection<GroupViewModel<string>> group, GroupViewModel<string> groupModel, IList<ContactModel> contacts)
		{
			if (contacts.Count > 0)
			{
				foreach (var c in contacts)
				{
					groupModel.Add(c);
				}

				group.Add(groupModel);
			}
		}

		/// <summary>
		/// Behaves the same as the contact overload, for a list that holds parents and
		/// secondary-parent contacts together.
		/// </summary>
		private void AddToGroup(ObservableCollection<GroupViewModel<string>> group, GroupViewModel<string> groupModel, IList<object> mixedContacts)
		{
			if (mixedContacts.Count > 0)
			{
				foreach (var c in mixedContacts)
				{
					groupModel.Add(c);
				}

				group.Add(groupModel);
			}
		}

		public void LoadContacts()
		{
			var bll = new ChildBLL();
			var bllParent = new ParentBLL();

			var contacts = bll.GetContactByChildId(child.SiteId, child.Id, true);

			var parents = bllParent.GetWithDynamicFieldAddress(child.SiteId, child.ParentId, null, true);

			var authPickups = bll.GetContactByType(contacts, ContactType.AuthorisedPickup).Where(x =>
			{
				// A missing CanPickup counts as not allowed, so such contacts are left out; the
				// emergency and secondary-parent filters below use the same rule.
				if (!x.CanPickup.HasValue) return false;
				return x.CanPickup.Value;
			}).ToList();

			var emergencyContact = bll.GetContactByType(contacts, ContactType.EmergencyContact).Where(x =>
			{
				if (!x.CanPickup.HasValue) return false;
				return x.CanPickup.Value;
			}).ToList();

			var secondaryParent = bll.GetContactByType(contacts, ContactType.SecondaryParent).Where(x =>
			{
				if (!x.CanPickup.HasValue) return false;
				return x.CanPickup.Value;
			}).ToList();

			ObservableCollection<GroupViewModel<string>> sources = new ObservableCollection<GroupViewModel<string>>();

			GroupViewModel<string> primaryParents = new GroupViewModel<string>()
			{
				LongName = AppResources.labelPrimaryAndSecondary,
				ShortName = ""
			};

			GroupViewModel<string> emergencyContacts = new GroupViewModel<string>()
			{
				LongName = AppResources.labelEmergency,
				ShortName = ""
			};

			GroupViewModel<string> authorizedPickups = new GroupViewModel<string>()
			{
				LongName = AppResources.labelAuthorized,
				ShortName = ""
			};

			// Parents come first, then secondary parents with pickup rights; an object list lets
			// items from both sources share one group whatever their types.
			List<object> primaryCol = new List<object>();
			foreach (var p in parents)
			{
				primaryCol.Add(p);
			}

			foreach (var secondary in secondaryParent)
			{
				primaryCol.Add(secondary);
			}

			// The order of these calls fixes the section order on screen: parents, then emergency
			// contacts, then authorised pickups.
			AddToGroup(sources, primaryParents, primaryCol);
			AddToGroup(sources, emergencyContacts, emergencyContact);
			AddToGroup(sources, authorizedPickups, authPickups);

			dataList.ItemsSource = sources;
		}

		public UserModel SelectedUser
		{
			// Reads and writes the app-wide current user, so setting this property changes
			// App.CurrentUser everywhere.
			get => App.CurrentUser;
			set => App.CurrentUser = value;
		}

		async void OnAddPickup()
		{
			if (new UserBLL().IsAddPickupAllowed(App.CurrentUser.Id))
			{
				var page = new AddAuthorizePickupPage(new AuthorizedPickupViewModel(child.Id, child.ParentId));
				page.OnAction = this;
                await Navigation.PushAsync(page);
			}
		}

		public void OnActionResult<T>(object caller, T result)
		{
			if (caller is AddAuthorizePickupPage && result != null)
			{
				if (result is ContactModel)
				{
					// The source is cleared before LoadContacts rebinds the list to a freshly
					// queried collection.
					dataList.ItemsSource = null;
					LoadContacts();
				}
			}
		}
	}
}
