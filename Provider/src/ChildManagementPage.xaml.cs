/*
 * Lists all children for the current site with unauthorised, medical and note flags, and filters
 * them by name as the user types. A child's info tabs open only after the current user re-enters
 * their PIN. Refresh runs on every OnAppearing, so the flags and notes are queried again each time
 * the page comes back into view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
	public partial class ChildManagementPage : ContentPage, ILockable
	{
		private IList<ChildModel> childList = null;
		public bool IsLockAllowed => true;
		public ChildModel SelectedChild { get; set; }
		public UserModel SelectedUser { get; set; }

		public ChildManagementPage()
		{
			InitializeComponent();
			SelectedUser = App.CurrentUser;
		}
		/// <summary>
		/// Clears the selection right away so no row stays highlighted and the same child can be
		/// tapped again.
		/// </summary>
		public void OnItemSelected(object sender, EventArgs e)
		{
			((ListView)sender).SelectedItem = null;
		}
		public async void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			SelectedChild = e.Item as ChildModel;

			// KeyPadPage is shown modally and checks the current user's PIN; the info tab page is
			// only pushed from its OnPinValid callback.
			var page = new KeyPadPage(SelectedUser.PinCode, false, KeyPadPage.UnLockType.ValidationUserOnly);
			page.OnPinValid = () =>
			{
				var infoPage = new ChildInfoTabPage(SelectedChild);
				Navigation.PushAsync(infoPage);
			};
			await Navigation.PushModalAsync(page);
		}


		public void Refresh()
		{
			var siteId = Settings.CurrentSiteId;
			var bll = new ChildBLL();
			childList = bll.GetAllWithNoFilter(true);
			bll.SetHasUnauthorized(childList, siteId, true);
			bll.SetHasMedical(childList, true);
			// A child is flagged as having a note when any note for the site carries its Id.
			var notes = new Version1.Business.Child().GetNotes(siteId);

			if (childList != null)
			{
				childList.ForEach(x =>
				{
					x.HasChildNote = notes.Any(y => x.Id == y.ChildId);
				});
			}

			childListView.ItemsSource = new ObservableCollection<ChildModel>(childList.ToList());
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			Refresh();
		}

		void ChildSearch_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(e.NewTextValue))
			{
				// An empty box restores the full list from the last Refresh.
				childListView.ItemsSource = childList;
			}
			else
			{
				// Search is case-insensitive and split on single spaces; every word must match.
				string[] wordsToSearch = e.NewTextValue.ToLower().Split(' ');

				// Example: "ann lee" becomes ["ann", "lee"] and keeps "Leeann Smith", since each
				// word only has to appear somewhere in the lowercased name. Repeated spaces yield
				// empty words, which match every name.
				childListView.ItemsSource = childList.Where(x =>
				{
					var result = true;
					foreach (string wordToSearch in wordsToSearch)
					{
						result = result && x.DisplayName.ToLower().Contains(wordToSearch);
					}
					return result;

				}).ToList();
			}
		}
	}
}
