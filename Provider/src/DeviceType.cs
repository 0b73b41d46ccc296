/*
 * Turns a DeviceInfo plugin platform into a fixed name string.
 */
using Plugin.DeviceInfo.Abstractions;
namespace Provider
{
	public class DeviceType
	{
		public static readonly string iOS = "iOS";
		public static readonly string Android = "Android";
		public static readonly string Windows = "Windows";
		public static readonly string WindowsPhone = "WindowsPhone";

		/// <summary>
		/// Unlisted platforms give an empty string, not null.
		/// </summary>
		public static string GetValue(Platform platform)
		{
			switch (platform)
			{
				case Platform.Android:
					return Android;
				case Platform.iOS:
					return iOS;
				case Platform.Windows:
					return Windows;
				case Platform.WindowsPhone:
					return WindowsPhone;
				default:
					return "";
			}
		}
	}
}
