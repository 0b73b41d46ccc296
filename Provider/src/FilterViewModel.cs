/*
 * Holds an editable copy of a basic filter (age range and gender) plus an optional group, and
 * exposes each part as a bindable property for a filter page. The int and string properties read
 * and write straight through to the BasicFilter, so Basic must be non-null before any of them is
 * used; both constructors set it. Replacing Basic or Group raises change events for the derived
 * names that depend on it, so bindings refresh, but no event is raised for "Basic" or "Group"
 * themselves.
 */
using System;
using System.ComponentModel;

namespace Provider
{
    public class FilterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gender ids kept in BasicFilter.GenderId: Gender maps 13 to GenderType.Male and 14 to
        /// GenderType.Female, and maps any other id, or none, to an empty string.
        /// </summary>
        const int MaleGenderId = 13;
        const int FemaleGenderId = 14;

        BasicFilter basicFilter;
        OrgGroup orgGroup;

        public BasicFilter Basic
        {
            get
            {
                return basicFilter;
            }
            set
            {
                basicFilter = value;
                OnPropertyChanged("FromAge");
                OnPropertyChanged("ToAge");
                OnPropertyChanged("Gender");
            }
        }
        public OrgGroup Group
        {
            get
            {
                return orgGroup;
            }
            set
            {
                orgGroup = value;
                OnPropertyChanged("GroupName");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            // A null or empty name raises nothing, so this helper cannot signal that every
            // property changed at once.
            if (!string.IsNullOrEmpty(propertyName))
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public FilterViewModel()
        {
            Basic = new BasicFilter();
            // Assigning null still goes through the setter and raises GroupName, which then reads
            // as an empty string.
            Group = null;
        }

        public FilterViewModel(BasicFilter basic, OrgGroup group)
        {
            // With no filter given, it starts from the default age range, no gender, the current
            // site and the logged-in user, so App.CurrentUser must already be set.
            if (basic == null)
            {
                Basic = new BasicFilter
                {
                    SiteId = Settings.CurrentSiteId,
                    FromAge = Constants.FromAge,
                    ToAge = Constants.ToAge,
                    GenderId = null,
                    UserId = App.CurrentUser.Id
                };
            }
            else
            {
                // A copy: the caller's filter changes only when the page applies it.
                Basic = new BasicFilter { SiteId = basic.SiteId, UserId = basic.UserId, Key = basic.Key, FromAge = basic.FromAge, ToAge = basic.ToAge, GenderId = basic.GenderId };
            }
            Group = group;
        }

        public string GroupName
        {
            get 
            {
                if (Group == null) return "";
                return Group.Name; 
            }
        }

        public int FromAge
        {
            get { 
                // A filter with no FromAge shows Constants.FromAge, while the stored value stays
                // null until the user sets one.
                return (!Basic.FromAge.HasValue) ? Constants.FromAge : Basic.FromAge.Value; 
            }
            set
            {
                Basic.FromAge = value;
                OnPropertyChanged("FromAge");
            }
        }

        public int ToAge
        {
            get
            {
                return (!Basic.ToAge.HasValue) ? Constants.ToAge : Basic.ToAge.Value;
            }
            set
            {
                Basic.ToAge = value;
                OnPropertyChanged("ToAge");
            }
        }

        public string Gender
        {
            get {
                // GenderId is nullable, so a null id matches neither constant and falls through to
                // the empty string.
                if (Basic.GenderId == MaleGenderId)
                {
                    return GenderType.Male;
                } 
                else if (Basic.GenderId == FemaleGenderId)
                {
                    return GenderType.Female;
                }
                else
                {
                    return "";
                }
            }
            set {
                // Equals is called on the constant, so value may be null; null or any unknown text
                // clears GenderId.
                if (GenderType.Male.Equals(value))
                {
                    Basic.GenderId = MaleGenderId;
                } 
                else if (GenderType.Female.Equals(value))
                {
                    Basic.GenderId = FemaleGenderId;
                }
                else
                {
                    Basic.GenderId = null;
                }
                OnPropertyChanged("Gender");
            }
        }
    }
}
