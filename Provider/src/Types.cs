/*
 * Constants and small lookups for attendance actions, app lock timeouts and log levels. Action
 * names come in three families, plain, pickup and drop-off, each with sign in, sign out and their
 * Done forms. The predicates group names by family or by step using exact, case-sensitive string
 * comparison. InvertActionName toggles an action with its Done form inside the same family. The
 * timeout and log level helpers turn a value into display text and return an empty string for
 * anything unlisted.
 */
namespace Provider
{
    public static class ActionNameType
    {
        public const string SignIn = "Sign In";
        public const string SignInDone = "Sign In Done";
        public const string SignOut = "Sign Out";
        public const string SignOutDone = "Sign Out Done";
        /// <summary>
        /// Belongs to no family, so every predicate returns false for it and InvertActionName
        /// returns an empty string.
        /// </summary>
        public const string DailySummary = "Daily Summary";

        public const string PickupSignIn = "Pickup Sign In";
        public const string PickupSignInDone = "Pickup Sign In Done";
        public const string PickupSignOut = "Pickup Sign Out";
        public const string PickupSignOutDone = "Pickup Sign Out Done";

        /// <summary>
        /// The drop-off fields use Delivery names while their text says Drop Off; the predicates
        /// and switches refer to the fields, so the text can change without touching them.
        /// </summary>
        public const string DeliverySignIn = "Drop Off Sign In";
        public const string DeliverySignInDone = "Drop Off Sign In Done";
        public const string DeliverySignOut = "Drop Off Sign Out";
        public const string DeliverySignOutDone = "Drop Off Sign Out Done";

        /// <summary>
        /// Matches only the four Pickup strings; a null or differently cased name returns false.
        /// </summary>
        public static bool IsPickupAction(string name)
        {
            if (name == ActionNameType.PickupSignIn ||
                name == ActionNameType.PickupSignOut ||
                name == ActionNameType.PickupSignInDone ||
                name == ActionNameType.PickupSignOutDone)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsDropOffAction(string name)
        {
            if (name == ActionNameType.DeliverySignIn ||
                name == ActionNameType.DeliverySignOut ||
                name == ActionNameType.DeliverySignInDone ||
                name == ActionNameType.DeliverySignOutDone)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each step predicate checks one name from each of the three families, so a pickup or
        /// drop-off name passes the same step test as the plain one.
        /// </summary>
        public static bool IsActionSignIn(string name)
        {
            if (name == ActionNameType.SignIn || 
                name == ActionNameType.PickupSignIn || 
                name == ActionNameType.DeliverySignIn)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsActionSignOut(string name)
        {
            if (name == ActionNameType.SignOut || 
                name == ActionNameType.PickupSignOut || 
                name == ActionNameType.DeliverySignOut)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsActionSignInDone(string name)
        {
            if (name == ActionNameType.SignInDone || 
                name == ActionNameType.PickupSignInDone || 
                name == ActionNameType.DeliverySignInDone)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsActionSignOutDone(string name)
        {
            if (name == ActionNameType.SignOutDone || 
                name == ActionNameType.PickupSignOutDone || 
                name == ActionNameType.DeliverySignOutDone)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static string InvertActionName(string actionName)
        {
            // Example: "Pickup Sign Out" becomes "Pickup Sign Out Done" and back again, so
            // applying this twice returns the input for any of the twelve family names;
            // DailySummary, null and unknown text give an empty string.
            switch (actionName)
            {
                case ActionNameType.SignIn:
                    return ActionNameType.SignInDone;
                case ActionNameType.SignInDone:
                    return ActionNameType.SignIn;
                case ActionNameType.SignOut:
                    return ActionNameType.SignOutDone;
                case ActionNameType.SignOutDone:
                    return ActionNameType.SignOut;

                case ActionNameType.PickupSignIn:
                    return ActionNameType.PickupSignInDone;
                case ActionNameType.PickupSignInDone:
                    return ActionNameType.PickupSignIn;
                case ActionNameType.PickupSignOut:
                    return ActionNameType.PickupSignOutDone;
                case ActionNameType.PickupSignOutDone:
                    return ActionNameType.PickupSignOut;

                case ActionNameType.DeliverySignIn:
                    return ActionNameType.DeliverySignInDone;

                case ActionNameType.DeliverySignOut:
                    return ActionNameType.DeliverySignOutDone;
                case ActionNameType.DeliverySignInDone:
                    return ActionNameType.DeliverySignIn;
                case ActionNameType.DeliverySignOutDone:
                    return ActionNameType.DeliverySignOut;

                default:
                    return "";
            }
        }

        /// <summary>
        /// Only the three non-Done sign-out actions map to a HeadCountType id; sign-in and Done
        /// names give null, so callers must handle the missing value.
        /// </summary>
        public static int? GetHeadCountTypeIdBySignOutAction(string actionName)
        {
            switch (actionName)
            {
                case SignOut:
                    return (int)HeadCountType.SignOut;
                case PickupSignOut:
                    return (int)HeadCountType.PickupSignOut;
                case DeliverySignOut:
                    return (int)HeadCountType.DeliverySignOut;
            }
            return null;
        }
    }

    /// <summary>
    /// Values are seconds (ThirtySeconds is 30, OneMinutes is 60); Disable is -1, outside the
    /// positive timeout range.
    /// </summary>
    public class AppLockTime
    {
        public const int ThirtySeconds = 30;
        public const int OneMinutes = 60;
        public const int ThreeMinutes = 180;
        public const int TenMinutes = 600;
        public const int FifteenMinutes = 900;
        public const int Disable = -1;

        public static string GetString(int value)
        {
            string minute = AppResources.timeoutFormatMinute;
            string minutes = AppResources.timeoutFormatMinutes;
            string seconds = AppResources.timeoutFormatSeconds;

            // Each case passes a number to a localized format string. For example, ThreeMinutes
            // (180) formats the plural minutes text with 3, while OneMinutes uses the singular
            // text with 1. Any other value, such as 120, returns an empty string.
            switch (value)
            {
                case ThirtySeconds:
                    return string.Format(seconds, ThirtySeconds);
                case OneMinutes:
                    return string.Format(minute, 1);
                case ThreeMinutes:
                    return string.Format(minutes, 3);
                case TenMinutes:
                    return string.Format(minutes, 10);
                case FifteenMinutes:
                    return string.Format(minutes, 15);
                case Disable:
                    return AppResources.timeoutDisable;
                default:
                    return "";
            }
        }
    }

    public static class AppLogLevelType
    {
        public static string Error = "Error";
        public static string Warning = "Warning";
        public static string Information = "Information";

        public static string GetValue(AppLogLevel level)
        {
            // Turns an AppLogLevel into its text name; any level outside the three handled ones
            // returns an empty string.
            switch (level)
            {
                case AppLogLevel.Information:
                    return Information;
                case AppLogLevel.Warning:
                    return Warning;
                case AppLogLevel.Error:
                    return Error;
            }
            return "";
        }
    }
}
