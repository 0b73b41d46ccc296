/*
 * Shows toasts through the IToast service from DependencyService, putting a default text in place
 * of a null message. Info toasts use a duration of 3; success and error toasts use 1.5.
 */
using Provider.Interfaces;
using Xamarin.Forms;

namespace Provider
{
	public static class ToastUtil
	{
        public static void ShowInfo(string message)
        {
            message = message ?? "Info";
            DependencyService.Get<IToast>().ShowToast(message, 3);
        }

        public static void ShowSuccess(string message)
        {
            message = message ?? "Success";
            DependencyService.Get<IToast>().ShowToast(message, 1.5);
        }

        public static void ShowError(string message)
        {
            message = message ?? "Error";
            DependencyService.Get<IToast>().ShowToast(message, 1.5);
        }
	}
}
