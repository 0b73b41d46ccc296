/*
 * Shows the stored references of one reference type, lets the user pick one or type their own, and
 * hands the chosen text back to the caller. The constructor stores the type, the caller's context
 * and an optional initial note, then Initialized loads the list through SiteReferenceBLL and binds
 * it. OnSearch filters that same list, and OnItemTapped copies a tapped entry into the entry
 * field. OnConfirmTapped saves the text, writes it into Context.ItemSelected, pops the page and
 * then runs the context's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SiteReferencePage : ContentPage,ILockable
	{
        private SiteReferenceBLL siteReferenceBLL;
        public bool IsLockAllowed => true;
        public ReferenceTypeEnum RefType { get; set; }
        public IList<SiteReference> SiteReferences { get; set; }
        /// <summary>
        /// When non-empty, LoadData puts this note at the top of the list as an in-memory entry.
        /// </summary>
        public string InitialNote { get; set; }
        public string Prompt { set; get; }
        public ISelectable<string> Context { get; set; }
		/// <summary>
		/// The properties are set before InitializeComponent and Initialized because Initialized
		/// reads RefType and InitialNote to load the list.
		/// </summary>
		public SiteReferencePage (ReferenceTypeEnum type, ISelectable<string> context, string initialNote = null)
		{
             InitialNote = initialNote;
            RefType = type;
            Context = context;
            
            InitializeComponent ();
            Initialized();
        }

        void Initialized()
        {
            siteReferenceBLL = new SiteReferenceBLL();
            Title = ReferenceType.GetTitle(RefType);
            LoadData();
            listView.ItemsSource = SiteReferences;
            // Prompt is kept in a property because OnConfirmTapped shows it again as the alert
            // text when nothing has been entered.
            Prompt = String.Format(AppResources.formatTitleSiteReference, Title);
            lblPromt.Text = Prompt;
        }

        private void LoadData()
        {
            // Each call replaces the list reference, so any ItemsSource bound to the old list must
            // be reassigned afterward, as Initialized and Remove_Tapped do.
            SiteReferences = siteReferenceBLL.Get(RefType);

            if (!string.IsNullOrEmpty(InitialNote))
            {
                // Built in memory only, with Id -1 and the current site's Id, then inserted at
                // index 0 so the note heads the list.
                var sr = new SiteReference()
                {
                    Id=-1,
                    SiteId=App.CurrentSite.Id,
                    Reference = InitialNote
                };
                SiteReferences.Insert(0, sr);
            }
        }

        public void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            SiteReference sr = e.Item as SiteReference;
            ReferenceValue.Text = sr.Reference;
        }

        public void OnSearch(object sender,TextChangedEventArgs e)
        {
            listView.SelectedItem = null;
            listView.BeginRefresh();
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                listView.ItemsSource = SiteReferences;
            }
            else
            {
                // string.Contains is ordinal and case-sensitive, so typing "ab" keeps "abc" but
                // not "ABC"; a blank or whitespace-only query restores the full list.
                listView.ItemsSource = SiteReferences.Where(x => x.Reference.Contains(e.NewTextValue));
            }
            listView.EndRefresh();
        }

        public async void OnConfirmTapped(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(ReferenceValue.Text))
            {
                await DisplayAlert(AppResources.alert, Prompt, AppResources.alertOk);
                return;
            }
            // Context receives the value before the save and the pop, and the callback runs only
            // after the page has been popped, so ItemSelected is already set when it runs.
            Context.ItemSelected = ReferenceValue.Text;
            siteReferenceBLL.Save(RefType, ReferenceValue.Text);

            await Navigation.PopAsync();
            await Context.OnItemSelectedCallback();
        }

        private void Remove_Tapped(object sender, EventArgs e)
        {
            // The tapped row's BindingContext is the bound list item; after removal the list is
            // reloaded from the store, which also re-inserts InitialNote at the top.
            var t = (sender as View).BindingContext;
            var siteBLL = new SiteBLL();
            siteBLL.Remove(t);
            LoadData();
            listView.ItemsSource = SiteReferences;
        }
    }
}
