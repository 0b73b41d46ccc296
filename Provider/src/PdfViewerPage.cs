/*
 * Shows the document at the given file location in a PdfWebView that fills a page with the given
 * title; the page allows locking through ILockable.
 */
using System;

using Xamarin.Forms;

namespace Provider
{
    public class PdfViewerPage : ContentPage, ILockable
    {
        public bool IsLockAllowed => true;

        public PdfViewerPage(string title, string file)
        {
            this.Title = title;

            var stack = new StackLayout() {};
            stack.Children.Add(new PdfWebView()
            {
                Uri = file,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });
            Content = stack;
        }
    }
}
