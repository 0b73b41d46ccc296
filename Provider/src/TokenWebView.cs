/*
 * A WebView that holds navigation state as two-way bindable properties: Url, HomeUrl, HostUrl,
 * Cookies and a ToHome callback. It also exposes the signed-in user's access token, and an HTML
 * error page read from an embedded resource at construction. Nothing in the class itself navigates
 * or attaches the token.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
	public class TokenWebView : WebView
	{
		public static readonly BindableProperty ToHomeProperty = BindableProperty.Create("ToHome", typeof(Action), typeof(TokenWebView), default(Action), BindingMode.TwoWay);
		private Action toHome;
		public Action ToHome
		{
			get { return (Action)GetValue(ToHomeProperty); }
			set { SetValue(ToHomeProperty, value); }
		}
		public static readonly BindableProperty HomeUrlProperty = BindableProperty.Create("HomeUrl", typeof(string), typeof(TokenWebView), default(string), BindingMode.TwoWay);
		public string ErrorPage { get; private set; }

		public TokenWebView()
		{
			// The resource name must match the embedded file exactly. If it is missing,
			// GetManifestResourceStream returns null, the StreamReader constructor throws, and the
			// view cannot be created.
			using (var errorPage = new StreamReader(typeof(TokenWebView).GetTypeInfo().Assembly.GetManifestResourceStream("Provider.Assets.ErrorPage.html")))
			{
				ErrorPage = errorPage.ReadToEnd();
			}
			// Each instance gets its own empty cookie container.
			Cookies = new System.Net.CookieContainer();
		}
		public string Token
		{
			// Read from App.CurrentUser on every access, so it reflects whoever is signed in at
			// that moment.
			get { return App.CurrentUser.AccessToken; }
		}
		public static readonly BindableProperty CookiesProperty = BindableProperty.Create("Cookies", typeof(CookieContainer), typeof(TokenWebView), default(string), BindingMode.TwoWay);
		public CookieContainer Cookies
		{
			get { return (CookieContainer)GetValue(CookiesProperty); }
			set { SetValue(CookiesProperty, value); }
		}

		public static readonly BindableProperty UrlProperty = BindableProperty.Create("Url", typeof(string), typeof(TokenWebView), default(string), BindingMode.TwoWay);
		public string Url
		{
			get { return (string)GetValue(UrlProperty); }
			set { SetValue(UrlProperty, value); }
		}
		public string HomeUrl
		{
			get { return (string)GetValue(HomeUrlProperty); }
			set { SetValue(HomeUrlProperty, value); }
		}

		public static readonly BindableProperty HostUrlProperty = BindableProperty.Create("HostUrl", typeof(string), typeof(TokenWebView), default(string), BindingMode.TwoWay);
		public string HostUrl
		{
			get { return (string)GetValue(HostUrlProperty); }
			set { SetValue(HostUrlProperty, value); }
		}
	}
}
