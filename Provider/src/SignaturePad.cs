/*
 * A view that exposes delegates for saving the drawing and testing for blankness, and computes an
 * output size bounded by 500.
 */
using System;
using Xamarin.Forms;

namespace Provider
{
	public class SignaturePad : View
	{
		public Func<string, string, string> SaveImage { get; set; }
		public Func<bool> IsBlank { get; set; }
		int squareDimension = 500;

		/// <summary>
		/// Widths up to 500 pass through unchanged. Otherwise the longer side becomes 500 and the
		/// aspect ratio is kept: 1000×400 gives 500×200, and 600×800 gives 375×500.
		/// </summary>
		public Size GetOutputSize(double controlWidth, double controlHeight)
		{
			double x = 0.0;
			double y = 0.0;

			if (controlWidth <= squareDimension)
			{
				x = controlWidth;
				y = controlHeight;
			}
			else if (controlWidth > controlHeight)
			{
				y = controlHeight / controlWidth * squareDimension;
				x = squareDimension;
			}
			else
			{
				x = controlWidth / controlHeight * squareDimension;
				y = squareDimension;
			}
			return (new Size(x, y));
		}
	}
}
