// Stand-in for the Plugin.DeviceInfo plug-in: describes the machine the app runs on; the platform is the one
// the host gives Xamarin.Forms (Device.RuntimePlatform).
using System;
using System.IO;
using Plugin.DeviceInfo.Abstractions;
using Xamarin.Forms;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Android,
        iOS,
        WindowsPhone,
        Windows,
        Unknown
    }

    public interface IDeviceInfo
    {
        string Id { get; }
        string Model { get; }
        Platform Platform { get; }
        string Version { get; }
        Version VersionNumber { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new MachineDeviceInfo();
    }

    internal class MachineDeviceInfo : IDeviceInfo
    {
        public string Id => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;

        /// <summary>
        /// Gives the machine name in this stub, where the plugin reports the device's hardware
        /// model.
        /// </summary>
        public string Model => Environment.MachineName;

        public Platform Platform
        {
            get
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return Platform.Android;
                    case Device.iOS:
                        return Platform.iOS;
                    case Device.UWP:
                        return Platform.Windows;
                    default:
                        return Platform.Unknown;
                }
            }
        }

        public string Version => VersionNumber.ToString();

        public Version VersionNumber => Environment.OSVersion.Version;
    }
}
