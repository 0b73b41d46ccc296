/*
 * Adds three bindable shadow settings to a Frame: colour (black by default), and radius and
 * opacity (1 by default). Because they are bindable, XAML, styles and bindings can set them.
 */
using Xamarin.Forms;

namespace Provider
{
	public class ExtendedFrame : Frame
	{
		public static readonly BindableProperty ShadowColorProperty = BindableProperty.Create ("ShadowColor", typeof(Color), typeof(Color), Color.Black);
		public Color ShadowColor
		{
			get { return (Color)GetValue(ShadowColorProperty); }
			// Each setter stores the value and then raises PropertyChanged under the property's
			// name.
			set { SetValue(ShadowColorProperty, value); OnPropertyChanged("ShadowColor"); }
		}
		public static readonly BindableProperty ShadowRadiusProperty = BindableProperty.Create ("ShadowRadius", typeof(float), typeof(float), 1f);
		public float ShadowRadius
		{
			get { return (float)GetValue(ShadowRadiusProperty); }
			set { SetValue(ShadowRadiusProperty, value); OnPropertyChanged("ShadowRadius"); }
		}

		public static readonly BindableProperty ShadowOpacityProperty = BindableProperty.Create ("ShadowOpacity", typeof(float), typeof(float), 1f);
		public float ShadowOpacity
		{
			get { return (float)GetValue(ShadowOpacityProperty); }
			set { SetValue(ShadowOpacityProperty, value); OnPropertyChanged("ShadowOpacity"); }
		}
	}
}
