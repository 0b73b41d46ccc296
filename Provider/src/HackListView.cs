/*
 * Chooses a ListView caching strategy from the device platform. Android and any platform not
 * listed recycle elements; iOS retains them.
 */
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Xamarin.Forms;

namespace Provider
{
    public class HackListView : ListView
    {
        /// <summary>
        /// The caching strategy can only be given to the base constructor. It is therefore computed
        /// by a static property before the instance exists.
        /// </summary>
        public HackListView() : base(PlatformCachingStrategy)
        {

        }
        private static ListViewCachingStrategy PlatformCachingStrategy
        {
            get
            {
                if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android)
                {
                    return ListViewCachingStrategy.RecycleElement;
                }
                if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS)
                {
                    return ListViewCachingStrategy.RetainElement;
                }

                return ListViewCachingStrategy.RecycleElement;
            }
        }
    }
}
