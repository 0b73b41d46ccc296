/*
 * Base for business-logic classes: generic save and delete helpers, each building a fresh BaseDAL
 * over App.DB per call, plus a check against a site's date.
 */
using System.Collections.Generic;

namespace Provider
{
    public class BaseBLL
    {
        public BaseBLL()
        {
        }

        public bool IsCurrentDate(System.DateTime selectedDate, int siteId)
        {
            System.DateTime siteDate = Provider.DateTimeCenter.GetSiteDate(siteId);
            // True only when the site date exactly equals selectedDate at midnight; a site date
            // carrying any time of day gives false.
            if (siteDate >= selectedDate.Date && siteDate <= selectedDate.Date)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Remove<T>(T item)
        {
            BaseDAL baseDAL = new BaseDAL(App.DB);
            baseDAL.Delete<T>(item);
        }

        public bool RemoveAll<T>()
        {
            BaseDAL baseDAL = new BaseDAL(App.DB);
            var itemsDeleted = baseDAL.DeleteAll<T>();
            return itemsDeleted > 0;
        }

        public void RemoveAll<T>(IList<T> data)
        {
            BaseDAL baseDAL = new BaseDAL(App.DB);
            baseDAL.DeleteAll(data);
        }

        public int SaveOrUpdate<T>(T item)
        {
            BaseDAL baseDAL = new BaseDAL(App.DB);
            return baseDAL.SaveOrUpdate(item);
        }
    }
}
