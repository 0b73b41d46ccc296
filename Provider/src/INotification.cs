/*
 * Gives access to a notification token and a forced Android token renewal.
 */
namespace Provider
{
    public interface INotification
    {
        string GetNotificationToken();
        void ForceRenewTokenForAndroid();
    }
}
