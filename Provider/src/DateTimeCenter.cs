/*
 * Supplies dates and times from the device clock and checks that clock against the current time
 * held in a site's settings. The getters read DateTime.Now, which is local device time.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Provider
{
    public class DateTimeCenter
    {
        /// <summary>
        /// True when the device time lies within Constants.TimeAllowance minutes either side of the
        /// setting's CurrentDateTime, ends included. With an allowance of 5 and a site time of
        /// 10:00, any device time from 9:55 to 10:05 passes.
        /// </summary>
        public static bool IsCorrectTime(int siteId)
        {
            SiteBLL _siteBLL = new SiteBLL();
            DateTime deviceTime = GetDeviceTime();
            SiteSetting siteSetting = _siteBLL.GetSetting(siteId);
            DateTime beforeTime = siteSetting.CurrentDateTime.AddMinutes(-1 * Constants.TimeAllowance);
            DateTime afterTime = siteSetting.CurrentDateTime.AddMinutes(Constants.TimeAllowance);
            if (beforeTime <= deviceTime && deviceTime <= afterTime)
            {
                return true;
            }
            else
            {
                return false;
            }            
        }

        public static DateTime GetSiteDateIfDetermined(int siteId)
        {
            return GetDeviceTime();
        }

        public static DateTime GetSiteDate(int siteId)
        {
            return GetDeviceDate();
        }

        public static DateTime GetSiteTime(int siteId)
        {
            return GetDeviceTime();
        }

        /// <summary>
        /// Local date with the time of day set to midnight.
        /// </summary>
        public static DateTime GetDeviceDate()
        {
            return DateTime.Now.Date;
        }

        public static DateTime GetDeviceTime()
        {
            return DateTime.Now;
        }        
    }
}
