/*
 * Presents one head-count line for a child and reads and writes through the wrapped
 * HeadCountLineModel, so edits to Temperature and Note land on that model. The display flags
 * combine the line's accounted state with the app-wide temperature option: when that option is 1,
 * unaccounted lines show the temperature icon and accounted lines show the temperature text.
 * ToggleAccounted passes the change to HeadCountLineBLL and stores the state it returns on the
 * model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Provider.Version1
{
    public class HeadCountLineViewModel : BaseViewModel
    {
        private HeadCountLineModel hcLine;

        public ChildModel Child { get; set; }

        public HeadCountLineViewModel(HeadCountLineModel hcLine, ChildModel child)
        {
            this.hcLine = hcLine;
            Child = child;
        }

        /// <summary>
        /// Uses the profile thumbnail when no child was supplied.
        /// </summary>
        public ImageSource Source { get { return Child == null ? Constants.ResProfileThumbnail : Child.Source; } }

        public decimal? Temperature { get { return hcLine.Temperature; } set { hcLine.Temperature = value; } }

        public string ChildName { get { return hcLine.ChildName; } }

        public bool IsNoteVisible
        {
            get
            {
                return string.IsNullOrEmpty(hcLine.Notes) ? false : true;
            }
        }

        public string Note { get { return hcLine.Notes; } set { hcLine.Notes = value; OnPropertyChanged("Note"); } }

        public bool IsUnAccounted
        {
            get
            {
                return !hcLine.IsAccounted;
            }
        }

        public bool EnabledTemperatureIcon
        {
            get
            {
                return App.CurrentSetting.TemperatureOption == 1 && IsUnAccounted;
            }
        }

        public bool EnabledTemperatureStr
        {
            get
            {
                return App.CurrentSetting.TemperatureOption == 1 && !IsUnAccounted;
            }
        }

        public int HeadCountLineStatus
        {
            get
            {
                return hcLine.Status;
            }
        }

        public string TemperatureIcon
        {
            get
            {
                switch (hcLine.Temperature.GetValueOrDefault())
                {
                    // A missing temperature is treated as 0 and gets the normal icon. For example,
                    // 37.3 or above picks the warning icon, and 37.2 picks the normal one.
                    case var temp when temp >= 37.3M:
                        return "ic_action_t_warning.png";
                    default:
                        return "ic_action_t_normal.png";
                }
            }
        }

        public string TemperatureStr { get { return !hcLine.Temperature.HasValue ? string.Empty : $"{hcLine.Temperature}ºC"; } }

        public async Task<bool> ToggleAccounted(bool toggle)
        {
            var before = hcLine.IsAccounted;
            // Uses the child's site when a child is present and otherwise the current site
            // setting. Whatever SetAccounted returns becomes the new accounted state.
            hcLine.IsAccounted = await new HeadCountLineBLL().SetAccounted(Child?.SiteId ?? Settings.CurrentSiteId, hcLine, toggle);
            // Reports whether the stored state actually changed. For example, false becoming true
            // returns true, and false staying false returns false.
            return hcLine.IsAccounted != before;
        }
    }
}
