/*
 * Exposes the app's settings as static properties over CrossSettings.Current. Each is stored under
 * its own property name and returns a fixed default when never set. Enum settings are stored as
 * ints, and the driver display options are also turned into localized labels for a picker and
 * back.
 */
using System;
using System.Linq;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Provider
{
    /// <summary>
    /// The app's settings, kept on the device through Plugin.Settings.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Stored as its int value, so the order of members is part of the stored data: Program is
        /// 0, Classroom is 1.
        /// </summary>
        public enum DriverDisplayOptionsEnum
        {
            Program,
            Classroom
        }

        /// <summary>
        /// Fetched on every access rather than cached in a field.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        /// <summary>The site in use; 0 when none is chosen.</summary>
        public static int CurrentSiteId
        {
            // The key is the property name. Renaming the property would read a different key and
            // fall back to 0.
            get => AppSettings.GetValueOrDefault(nameof(CurrentSiteId), 0);
            set => AppSettings.AddOrUpdateValue(nameof(CurrentSiteId), value);
        }

        public static string CurrentSiteName
        {
            get => AppSettings.GetValueOrDefault(nameof(CurrentSiteName), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(CurrentSiteName), value);
        }

        /// <summary>Seconds of inactivity before the app locks; AppLockTime.Disable (-1) never locks.</summary>
        public static int LockTimeout
        {
            // Defaults to AppLockTime.ThreeMinutes until a value is stored.
            get => AppSettings.GetValueOrDefault(nameof(LockTimeout), AppLockTime.ThreeMinutes);
            set => AppSettings.AddOrUpdateValue(nameof(LockTimeout), value);
        }

        public static bool IsSignInLockException
        {
            // This flag and the three that follow all default to false until stored.
            get => AppSettings.GetValueOrDefault(nameof(IsSignInLockException), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsSignInLockException), value);
        }

        public static bool IsSignOutLockException
        {
            get => AppSettings.GetValueOrDefault(nameof(IsSignOutLockException), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsSignOutLockException), value);
        }

        public static bool IsExitSignInPinRequired
        {
            get => AppSettings.GetValueOrDefault(nameof(IsExitSignInPinRequired), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsExitSignInPinRequired), value);
        }

        public static bool IsExitSignOutPinRequired
        {
            get => AppSettings.GetValueOrDefault(nameof(IsExitSignOutPinRequired), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsExitSignOutPinRequired), value);
        }

        public static DriverDisplayOptionsEnum PickupDisplayOption
        {
            // A missing value reads as Program.
            get => (DriverDisplayOptionsEnum)AppSettings.GetValueOrDefault(nameof(PickupDisplayOption), (int)DriverDisplayOptionsEnum.Program);
            set => AppSettings.AddOrUpdateValue(nameof(PickupDisplayOption), (int)value);
        }

        public static DriverDisplayOptionsEnum DropOffDisplayOption
        {
            get => (DriverDisplayOptionsEnum)AppSettings.GetValueOrDefault(nameof(DropOffDisplayOption), (int)DriverDisplayOptionsEnum.Program);
            set => AppSettings.AddOrUpdateValue(nameof(DropOffDisplayOption), (int)value);
        }

        /// <summary>The label shown for a driver display option.</summary>
        public static string GetDriverDisplayOption(DriverDisplayOptionsEnum option)
            => option == DriverDisplayOptionsEnum.Classroom ? AppResources.settingByClassroom : AppResources.settingByProgram;

        /// <summary>
        /// Returns the labels in enum order, Program then Classroom, so an index in this array
        /// matches the enum's int value.
        /// </summary>
        public static string[] GetDriverDisplayOptions()
            => Enum.GetValues(typeof(DriverDisplayOptionsEnum)).Cast<DriverDisplayOptionsEnum>().Select(GetDriverDisplayOption).ToArray();

        /// <summary>The option whose label is given; Program when none matches.</summary>
        public static DriverDisplayOptionsEnum GetDriverOption(string label)
            => label == AppResources.settingByClassroom ? DriverDisplayOptionsEnum.Classroom : DriverDisplayOptionsEnum.Program;

        /// <summary>Forgets every setting (the site, lock and display choices go back to their defaults).</summary>
        public static void ResetDefault() => AppSettings.Clear();
    }
}
