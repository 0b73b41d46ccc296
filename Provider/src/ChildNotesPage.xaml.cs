using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    /// <summary>
    /// The notes kept for one child at the child's site, newest first.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChildNotesPage : ContentPage
    {
        public ChildNotesPage(ChildModel child)
        {
            InitializeComponent();
            noteListView.ItemsSource = new Version1.Business.Child().GetNotes(child.Id, child.SiteId)
                .Select(x => new Version1.ChildNoteItem(x)).ToList();
        }
    }
}
