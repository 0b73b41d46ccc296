/*
 * A WebView with a two-way bindable string Uri, null by default; nothing in the class itself reads
 * it.
 */
using System;
using Xamarin.Forms;

namespace Provider
{
	public class PdfWebView : WebView
	{
		public static readonly BindableProperty UriProperty = BindableProperty.Create ("Uri", typeof(string), typeof(PdfWebView), default(string),  BindingMode.TwoWay);
		public string Uri
		{
			get{ return (string)GetValue (UriProperty); }
			set{ SetValue (UriProperty, value); }
		}
	}
}
