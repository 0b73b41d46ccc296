/*
 * Shows a short message for a given duration.
 */
namespace Provider.Interfaces
{
    public interface IToast
    {
        void ShowToast(string message, double duration);
    }
}
