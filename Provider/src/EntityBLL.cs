/*
 * Tracks the download status of each synced entity kind per site through EntityDAL: whether its
 * first download has finished, when it last ran, and whether that run completed or failed. Update
 * is the write path. It builds or reuses a record with CreateOrGetIfExisted, stamps the outcome
 * with site time, saves it and reads the stored record back. IsInitial and IsLastUpdateBeforeToday
 * read the same records to report whether any tracked kind still lacks a finished first download,
 * and whether a kind was last stamped before the site's current date.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class EntityBLL
    {
        EntityDAL entityDAL;
        public EntityBLL()
        {
            entityDAL = new EntityDAL();
        }

        /// <summary>
        /// A missing record or an unset LastUpdated counts as before today. Only dates are
        /// compared: a last update at 23:50 yesterday is before today, while 00:05 today is not.
        /// Update stamps LastUpdated on failure as well, so a run that failed today also makes this
        /// return false.
        /// </summary>
        public bool IsLastUpdateBeforeToday(int siteId, EntityIDEnum entityId)
        {
            var entityStatus = GetStatus(siteId, entityId);
            if (entityStatus != null && entityStatus.LastUpdated.HasValue)
            {
                DateTime lastUpdated = entityStatus.LastUpdated.Value.Date;
                DateTime today = DateTimeCenter.GetSiteDate(siteId);

                return (lastUpdated < today);
            }
            return true;
        }

        /// <summary>
        /// Returns true when any of the sixteen listed entity kinds has no record for the site or
        /// has FlagInitialUpdated false; the nested condition reduces to exactly that. If there are
        /// duplicate records, only the first record of each kind is checked.
        /// </summary>
        public bool IsInitial(int siteId)
        {
            var entityList = entityDAL.GetStatus(siteId);
            var fEntity = entityList.Where(x => x.EntityId == (int)Constants.Entity.fEntity).FirstOrDefault();
            var Global_Account = entityList.Where(x => x.EntityId == (int)Constants.Entity.Global_Account).FirstOrDefault();
            var Global_Entity = entityList.Where(x => x.EntityId == (int)Constants.Entity.Global_Entity).FirstOrDefault();
            var Global_Site = entityList.Where(x => x.EntityId == (int)Constants.Entity.Global_Site).FirstOrDefault();
            var Global_User = entityList.Where(x => x.EntityId == (int)Constants.Entity.Global_User).FirstOrDefault();
            var Site_Child = entityList.Where(x => x.EntityId == (int)Constants.Entity.Site_Child).FirstOrDefault();
            var Site_Group = entityList.Where(x => x.EntityId == (int)Constants.Entity.Site_Group).FirstOrDefault();
            var Site_Permission = entityList.Where(x => x.EntityId == (int)Constants.Entity.Site_Permission).FirstOrDefault();
            var Site_Provider = entityList.Where(x => x.EntityId == (int)Constants.Entity.Site_Provider).FirstOrDefault();
            var Site_User = entityList.Where(x => x.EntityId == (int)Constants.Entity.Site_User).FirstOrDefault();
            var Global_ChildGroup = entityList.Where(x => x.EntityId == (int)Constants.Entity.Global_ChildGroup).FirstOrDefault();
            var Global_AccountGroup = entityList.Where(x => x.EntityId == (int)Constants.Entity.Global_AccountGroup).FirstOrDefault();
            var Site_Classroom = entityList.Where(x => x.EntityId == (int)Constants.Entity.Site_Classroom).FirstOrDefault();
            var Global_Role = entityList.Where(x => x.EntityId == (int)Constants.Entity.Global_Role).FirstOrDefault();
            var LayoutFloor = entityList.Where(x => x.EntityId == (int)Constants.Entity.LayoutFloor).FirstOrDefault();
            var Entity16 = entityList.Where(x => x.EntityId == 16).FirstOrDefault();

            if (fEntity == null ||
                (fEntity != null && !fEntity.FlagInitialUpdated) ||
                (Global_Role == null ||
                (Global_Role != null && !Global_Role.FlagInitialUpdated) ||
                (Global_ChildGroup == null ||
                (Global_ChildGroup != null && !Global_ChildGroup.FlagInitialUpdated) ||
                (Global_AccountGroup == null ||
                (Global_AccountGroup != null && !Global_AccountGroup.FlagInitialUpdated) ||
                (Site_Classroom == null ||
                (Site_Classroom != null && !Site_Classroom.FlagInitialUpdated) ||

                (Global_Account == null ||
                (Global_Account != null && !Global_Account.FlagInitialUpdated) ||
                (Global_Entity == null ||
                (Global_Entity != null && !Global_Entity.FlagInitialUpdated) ||
                (Global_Site == null ||
                (Global_Site != null && !Global_Site.FlagInitialUpdated) ||
                (Global_User == null ||
                (Global_User != null && !Global_User.FlagInitialUpdated) ||
                (Site_Child == null ||
                (Site_Child != null && !Site_Child.FlagInitialUpdated) ||
                (Site_Group == null ||
                (Site_Group != null && !Site_Group.FlagInitialUpdated) ||
                (Site_Permission == null ||
                (Site_Permission != null && !Site_Permission.FlagInitialUpdated) ||
                (Site_Provider == null ||
                (Site_Provider != null && !Site_Provider.FlagInitialUpdated) ||
                (Site_User == null ||
                (Site_User != null && !Site_User.FlagInitialUpdated) ||
                (LayoutFloor == null ||
                (LayoutFloor != null && !LayoutFloor.FlagInitialUpdated) ||
                (Entity16 == null ||
                (Entity16 != null && !Entity16.FlagInitialUpdated)))))))))))))))))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Neither branch saves. A new record starts with FlagInitialUpdated false, LastUpdated at
        /// DateTime.MinValue and status Start. An existing record only has its status reset to
        /// Start and keeps its flag and timestamp.
        /// </summary>
        public EntityModel CreateOrGetIfExisted(int siteId, EntityIDEnum type)
        {
            var entityList = entityDAL.GetStatus(siteId);
            var entity = entityList.Where(x => x.SiteId == siteId && x.EntityId == (int)type).FirstOrDefault();
            if (entity == null)
            {
                entity = new EntityModel
                {
                    EntityType = EntityType.GetType(type),
                    EntityId = (int)type,
                    SiteId = siteId,
                    FlagInitialUpdated = false,
                    LastUpdated = DateTime.MinValue,
                    DownloadStatus = (int)Constants.DownloadStatus.Start
                };
            }
            else
            {
                entity.DownloadStatus = (int)Constants.DownloadStatus.Start;
            }
            return entity;
        }

        public IList<EntityModel> GetStatus(int siteId)
        {
            return entityDAL.GetStatus(siteId).ToList();
        }
        /// <summary>
        /// Reads every record for the site and returns the first one of the given kind, or null
        /// when there is none.
        /// </summary>
        public EntityModel GetStatus(int siteId, EntityIDEnum entity)
        {
            var entityList = GetStatus(siteId);
            return entityList.Where(x => x.EntityId == (int)entity).FirstOrDefault();
        }

        /// <summary>
        /// A failed run leaves FlagInitialUpdated as it was, so a kind that completed once still
        /// counts as set up.
        /// </summary>
        public EntityModel Update(int siteId, EntityIDEnum entity, bool isSuccess)
        {
            var model = CreateOrGetIfExisted(siteId, entity);
            if (isSuccess)
            {
                model.DownloadStatus = (int)Constants.DownloadStatus.Completed;
                model.FlagInitialUpdated = true;
            }
            else
            {
                model.DownloadStatus = (int)Constants.DownloadStatus.Failed;
            }
            // The timestamp is set on both success and failure, using the site's own clock.
            model.LastUpdated = DateTimeCenter.GetSiteTime(siteId);
            entityDAL.SaveOrUpdate(model.Entity);
            IsInitial(siteId);
            // The return value is read again from storage after saving, instead of returning the
            // model held in memory.
            var entityList = GetStatus(model.SiteId);
            var siteEntity = entityList.Where(x => x.EntityId == model.EntityId).FirstOrDefault();
            return siteEntity;
        }
    }
}
