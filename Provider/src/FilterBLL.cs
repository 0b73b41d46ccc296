/*
 * Manages organisation groups and the per-user group and basic filters, creating a new FilterDAL
 * for each call while keeping App.CurrentFilter in line with deleted groups. Group sync through
 * SaveGroup first removes the group filter of each inactive group, clearing the current group
 * filter if it points at that group, and then saves the group. SaveChildGroup writes child-group
 * links straight to App.DB. Both sync loops report one unit of progress per item and stop,
 * returning null, when the callback answers false. The remaining helpers test a child's age and
 * gender against a BasicFilter and report whether any filter is currently selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Provider
{
    public class FilterBLL : BaseBLL
    {
        #region Public Methods
        /**
         * delete orggroup who is inactive
         * 
         */
        public int DeleteInactiveOrgGroup()
        {
            FilterDAL filterDal = new FilterDAL();
            return filterDal.DeleteInActiveOrgGroup();
        }

        /**
         * delete groupfilter if org group is inactive
         * 
         */
        public void DeleteGroupFilter(OrgGroup orgGroup, int siteId)
        {
            FilterDAL filterDal = new FilterDAL();
            // Active groups are left untouched; only an inactive group's filter for the given site
            // is deleted.
            if (!orgGroup.IsActive)
            {
                filterDal.DeleteGroupFilter(orgGroup.Id, siteId);
                // The current filter on that group is cleared too.
                if (App.CurrentFilter.Group != null && App.CurrentFilter.Group.GroupId == orgGroup.Id)
                {
                    App.CurrentFilter.Group = null;
                }
            }
        }

        /**
         * delete groupfilter
         * 
         */
        public int DeleteGroupFilter(GroupFilter groupFilter)
        {
            FilterDAL filterDal = new FilterDAL();
            return filterDal.DeleteGroupFilter(groupFilter);
        }

        public IList<OrgGroup> GetOrgGroupList(int siteId)
        {
            FilterDAL filterDal = new FilterDAL();
            return filterDal.GetAll(siteId);
        }

        /**
         * find the orggroup of specific groupfilter
         * 
         */
        public OrgGroup GetOrgGroup(GroupFilter groupFilter)
        {
            // A null filter yields null without touching the database.
            if (groupFilter != null)
            {
                IList<OrgGroup> orgGroupList = GetOrgGroupList(groupFilter.SiteId);
                // Loads every group of the filter's site and matches both group id and site id;
                // null when no group matches.
                return orgGroupList.Where(x => x.Id == groupFilter.GroupId && x.SiteId == groupFilter.SiteId).FirstOrDefault();
            }
            return null;
        }

        /**
         * find the groupfilter whose org group is user selected one
         * 
         */
        public GroupFilter GetUserSelectedGroup(int userId, int siteId)
        {
            FilterDAL filterDal = new FilterDAL();
            return filterDal.GetUserSelectedGroup(userId, siteId);
        }

        /**
         * find the basicfilter of specific user and site
         * 
         */
        public BasicFilter GetBasicFilter(int userId, int siteId)
        {
            FilterDAL filterDal = new FilterDAL();
            return filterDal.GetBasicFilter(userId, siteId);
        }

        /**
         * sync orgroup
         */
        public async Task<CommonResult<bool>> SaveGroup(IList<OrgGroup> groupList, Func<int, Task<bool>> progress = null)
        {
            FilterBLL filterBLL = new FilterBLL();
            var result = new CommonResult<bool>
            {
                IsSuccess = true,
                Data = true
            };
            foreach (var orgGroup in groupList)
            {
                // The filter cleanup runs before the save for each group, so an inactive group's
                // filter is gone before the group itself is stored.
                filterBLL.DeleteGroupFilter(orgGroup, orgGroup.SiteId);
                SaveOrUpdate(orgGroup);
                if(progress != null)
                {
                    // Returning null rather than a failed result signals that the callback stopped
                    // the sync; groups saved before that point are not rolled back, so callers
                    // must check for null as well as IsSuccess.
                    if(!await progress(1))
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Warning, "FilterBLL", "SaveGroup", "save Group terminated.", "");
                        return null;
                    }
                }
            }
            return result;
        }

        /*
         * sync childorggroups
         */
        public async Task<CommonResult<bool>> SaveChildGroup(IList<ChildOrgGroup> childGroups, Func<int, Task<bool>> progress = null)
        {
            var result = new CommonResult<bool>
            {
                IsSuccess = true,
                Data = true
            };
            foreach (var childGroup in childGroups)
            {
                App.DB.SaveOrUpdate(childGroup);
                if(progress != null)
                {
                    // As in SaveGroup, a false answer stops the loop with null, and links already
                    // saved stay saved.
                    if(!await progress(1))
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Warning, "FilterBLL", "SaveChildGroup", "save ChildOrgGroup terminated.", "");
                        return null;
                    }
                }
            }
            return result;
        }

        public int SaveBasicFilter(BasicFilter filter)
        {
            // A null filter is not saved and yields -1; otherwise the DAL's result is passed back
            // unchanged.
            if (filter != null)
            {
                var filterDal = new FilterDAL();
                return filterDal.SaveOrUpdate(filter);
            }
            return -1;
        }

        /// <summary>
        /// An unknown age never matches, and a filter without FromAge matches any known age even
        /// when ToAge is set. With FromAge 3 and ToAge 5, ages 3 to 5 match and 6 does not; with
        /// FromAge 3 and no ToAge, any age from 3 up matches and 2 does not.
        /// </summary>
        public bool IsAgeWithin(BasicFilter filter, int? age)
        {
            if (age == null)
                return false;
            if (filter.FromAge == null)
                return true;
            if (filter.ToAge == null && filter.FromAge <= age)
                return true;
            else if (filter.FromAge <= age && age <= filter.ToAge)
                return true;
            return false;
        }

        /// <summary>
        /// A filter without a gender matches every child, including one with no gender; otherwise
        /// the child's gender must be present and equal to the filter's.
        /// </summary>
        public bool IsSameGender(BasicFilter filter, int? GenderId)
        {
            if (filter.GenderId == null)
                return true;
            if (GenderId == null)
                return false;
            if (filter.GenderId.Value == GenderId.Value)
                return true;
            return false;
        }
        /*
        * Return true if filters were selected else false
        * */
        public bool HasFilter()
        {
            var basicFilter = App.CurrentFilter.Basic;
            var groupFilter = App.CurrentFilter.Group;
            // A basic filter counts only when it is present and not IsEmpty(); any non-null group
            // filter counts on its own.
            if ((basicFilter != null && !basicFilter.IsEmpty()) || groupFilter != null)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
