/*
 * A SearchBar that attaches a handler doing nothing to search presses.
 */
using Xamarin.Forms;

namespace Provider
{
	public class HackSearchNameView<T> : SearchBar
	{
		public HackSearchNameView()
		{
			SearchButtonPressed += delegate
			{
			};
		}
	}
}
