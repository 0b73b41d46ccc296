/*
 * Code-behind for a program row view; it only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider.Filter
{
	public partial class ProgramItemView : ContentView
	{
		public ProgramItemView()
		{
			InitializeComponent();
		}
	}
}
