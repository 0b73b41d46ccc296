/*
 * Narrows child and attendance lists with two filters in turn: first membership in an organisation
 * group, then a basic age and gender filter. Each filter uses the FilterModel passed in, or
 * App.CurrentFilter when none is given. Both private helpers return the input list itself when
 * their filter is absent, and a new list otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public static class FilterExtensions
    {
        /// <summary>
        /// A null orgGroup falls back to App.CurrentFilter.Group, which is a different property
        /// from the OrgGroup the public methods read. If neither is set, or if the group is
        /// inactive, nothing is removed.
        /// </summary>
        private static IList<T> GroupFilter<T>(IList<T> unfilterChildren, Func<T, IList<ChildOrgGroup>, bool> comparison, Provider.OrgGroup orgGroup = null)
        {
            int groupId = 0;
            int siteId = 0;
            if(orgGroup == null) // use filter in app
            {
                var orgGroupFilter = App.CurrentFilter.Group;
                if(orgGroupFilter == null)
                {
                    return unfilterChildren;
                }
                groupId = orgGroupFilter.GroupId;
                siteId = orgGroupFilter.SiteId;
            }
            else // use param orgGroup
            {
                groupId = orgGroup.Id;
                siteId = orgGroup.SiteId;
            }
            var filterDAL = new Provider.FilterDAL();
            if (filterDAL.IsGroupActive(groupId, siteId))
            {
                // The membership list is fetched once and passed to every comparison.
                var childGroupList = filterDAL.GetChildOrgGroupList(groupId, siteId);
                return unfilterChildren.Where(x => comparison(x, childGroupList)).ToList();
            }
            return unfilterChildren;
        }

        private static IList<T> Filter<T>(IList<T> unfilterChildren, Func<T, BasicFilter, bool> comparison, Provider.BasicFilter localFilter = null)
        {
            BasicFilter selectedFilter = localFilter == null ? App.CurrentFilter.Basic : localFilter;
            if (selectedFilter !=null)
            {
                return unfilterChildren.Where(x => comparison(x, selectedFilter)).ToList();
            }
            return unfilterChildren;
        }

        /// <summary>
        /// Group membership is matched on the child's Id. The basic filter then requires both the
        /// age range and the gender to match.
        /// </summary>
        public static IList<ChildModel> Filter(this IList<ChildModel> unfilterChildren, FilterModel filter = null)
        {

            OrgGroup filterOrgGroup = (filter == null) ? App.CurrentFilter.OrgGroup : filter.OrgGroup;
            BasicFilter filterBasic = (filter == null) ? App.CurrentFilter.Basic : filter.Basic;
            var filterBLL = new FilterBLL();
            var filterAfterGrouping = GroupFilter(unfilterChildren, (child, childGroups) =>
            {
                if (childGroups.Any(c => c.ChildId == child.Id))
                {
                    return true;
                }
                return false;
            }, filterOrgGroup);

            return Filter(filterAfterGrouping, (child, basicFilter) =>
            {
                var isInAgeRange = filterBLL.IsAgeWithin(basicFilter, child.Age);
                var isInGender = filterBLL.IsSameGender(basicFilter, child.GenderId);
                return isInAgeRange && isInGender;
            }, filterBasic);
        }

        /// <summary>
        /// Attendances are matched to groups by ChildId. When a basic filter applies, any
        /// attendance with no Child attached is dropped.
        /// </summary>
        public static IList<AttendanceModel> Filter(this IList<AttendanceModel> unfilterChildren, FilterModel filter = null)
        {
            OrgGroup filterOrgGroup = (filter == null) ? App.CurrentFilter.OrgGroup : filter.OrgGroup;
            BasicFilter filterBasic = (filter == null) ? App.CurrentFilter.Basic : filter.Basic;
            var filterBLL = new FilterBLL();
            var childBLL = new ChildBLL();
            var filterAfterGrouping = GroupFilter(unfilterChildren, (attendance, childGroups) =>
            {
                if (childGroups.Any(c => c.ChildId == attendance.ChildId))
                {
                    return true;
                }
                return false;
            }, filterOrgGroup);

            return Filter(filterAfterGrouping, (attendance, basicFilter) =>
            {
                if (attendance.Child != null)
                {
                    var isInAgeRange = filterBLL.IsAgeWithin(basicFilter, attendance.Child.Age);
                    var isInGender = filterBLL.IsSameGender(basicFilter, attendance.Child.GenderId);
                    return isInAgeRange && isInGender;
                }
                return false;
            }, filterBasic);
        }

        /// <summary>
        /// Returns true only when no gender is set and both age bounds equal the defaults in
        /// Constants. A null filter throws NullReferenceException on the first property read.
        /// </summary>
        public static bool IsEmpty(this BasicFilter filter)
        {
            if (filter.GenderId == null && filter.FromAge == Constants.FromAge && filter.ToAge == Constants.ToAge)
            {
                return true;
            }
            return false;
        }
    }
}
