/*
 * Keeps one SQLite connection, built at construction by DbLevelUp's CreateTableWithUpgrades, and
 * guards its own reads and writes with the static locker that the data-access classes in this
 * program also take. On that connection it offers a transaction wrapper, a full wipe of local
 * data, a per-site delete, an upsert helper, the roll call save that also starts data submission,
 * and partial updates of a stored attendance row. Other classes get the raw connection through
 * GetDatabase and hold the same lock while they use it, as the DAL classes here do.
 */
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Provider
{
    /// <summary>
    /// All SQL query from front-end shouldn't use directly in this class
    /// </summary>
    public class Database
    {
        /// <summary>
        /// Static, so one lock object serves every Database instance and every DAL that locks on
        /// it. C# lock is reentrant per thread, so a method that already holds it can call another
        /// method that takes it again without blocking.
        /// </summary>
        public static readonly object locker = new object();

        /// <summary>
        /// The only connection this class writes through; it is assigned once in the constructor
        /// and also handed out by GetDatabase.
        /// </summary>
        protected readonly SQLiteConnection database;

        /// <summary>
        /// Calls the action three times. The first call, with null, does the work inside the
        /// transaction. After commit it is called again with true; after a rollback it is called
        /// with false. The action must therefore branch on its argument, or the work runs again.
        /// The transaction holds the lock, so no other thread's write joins it.
        /// </summary>
        public void QueryWithTransaction(Action<bool?> action)
        {
            // The error text is captured inside the lock and logged only after the lock block has
            // ended.
            var stackTrace = "";
            var message = "";
            lock (locker)
            {
                database.BeginTransaction();

                try
                {
                    // This first call does the work; the commit below runs only if it returns
                    // without throwing.
                    action(null);
                    database.Commit();
                    action(true);
                }
                catch (Exception ex)
                {
                    // An exception thrown anywhere in the try block lands here; the rollback is
                    // followed by the false callback.
                    database.Rollback();
                    action(false);
                    stackTrace = ex.StackTrace;
                    message = ex.Message;
                }
            }

            // Only an exception whose message and stack trace are both non-empty gets an error log
            // entry. The exception is not rethrown, so callers learn of a failure only through the
            // false callback.
            if (!string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(stackTrace))
            {
                AppLogger.Instance.AddLog(AppLogLevel.Error, "Database", "QueryWithTransaction", message, stackTrace);
            }
        }

        /// <summary>
        /// Returns the shared connection without taking the lock; callers wrap their use of it in
        /// lock (Database.locker).
        /// </summary>
        public SQLiteConnection GetDatabase()
        {
            return database;
        }

        /// <summary>
        /// The connection comes from DbLevelUp.CreateTableWithUpgrades and stays fixed for the life
        /// of this instance.
        /// </summary>
        public Database()
        {
            var instance = new DbLevelUp();
            database = instance.CreateTableWithUpgrades();
        }

        /// <summary>
        /// Wipes every local table, resets settings, deletes stored media and removes
        /// notifications. Then the initial references are inserted again, so that table is never
        /// left empty. The deletes hold the lock, so no other thread writes between them.
        /// </summary>
        public async Task ClearLocalData()
        {
            // Each DeleteAll runs as its own statement with no enclosing transaction; the lock
            // only keeps other threads that take it from interleaving with the deletes.
            lock (locker)
            {
                database.DeleteAll<AppUser>();
                database.DeleteAll<AccessSite>();
                database.DeleteAll<Attendance>();
                database.DeleteAll<Child>();
                database.DeleteAll<ChildContact>();
                database.DeleteAll<ChildGroup>();
                database.DeleteAll<ChildMedical>();
                database.DeleteAll<DynamicFieldData>();
                database.DeleteAll<Contact>();
                database.DeleteAll<HeadCountLine>();
                database.DeleteAll<HeadCount>();
                database.DeleteAll<Parent>();
                database.DeleteAll<ParentNote>();
                database.DeleteAll<ChildDoc>();
                database.DeleteAll<ChildContactDoc>();
                database.DeleteAll<Entity>();
                database.DeleteAll<SiteSetting>();
                database.DeleteAll<SiteReference>();
                database.DeleteAll<RollCallTransaction>();
                database.DeleteAll<Permission>();
                database.DeleteAll<AppLog>();
                database.DeleteAll<MissingSignatureAttendance>();
                database.DeleteAll<GroupFilter>();
                database.DeleteAll<ChildOrgGroup>();
                database.DeleteAll<OrgGroup>();
                database.DeleteAll<BasicFilter>();
                database.DeleteAll<FeederSchool>();
                database.DeleteAll<MediaQueueData>();
                database.DeleteAll<SiteNote>();
                database.DeleteAll<StaffRoster>();
                database.DeleteAll<ClockInOutTransaction>();
                database.DeleteAll<SiteTimeZone>();
                database.DeleteAll<SiteMediaData>();
                database.DeleteAll<SiteUpdatedStatusData>();
                database.DeleteAll<RollCallSignalSync>();
                database.DeleteAll<ChildNote>();
            }

            // These three steps and the reference reinsert below run after the lock has been
            // released.
            Settings.ResetDefault();
            MediaStorage.DeleteAll();
            NotificationUtil.Instance.Uninstall();

            // Insert initial references records
            SiteReferenceBLL siteReferenceBLL = new SiteReferenceBLL();
            siteReferenceBLL.InsertInitialReferences();
        }

        public void DeleteAll(int siteId, string tableName)
        {
            lock (locker)
            {
                // The site id is bound as a parameter, but a table name cannot be, so it is
                // formatted in as a quoted identifier with each double quote doubled. Example: a
                // name of My"Tab becomes "My""Tab", one identifier rather than the end of the
                // quoted name.
                var sql = "DELETE FROM \"{0}\" WHERE SiteId = ?";
                sql = string.Format(sql, (tableName ?? string.Empty).Replace("\"", "\"\""));

                // Delete by siteId
                database.Execute(sql, new object[] { siteId });
            }
        }

        /// <summary>
        /// Inserts the row, or replaces the one with the same primary key, under the lock. Returns
        /// the row count from InsertOrReplace, or 0 after logging when it throws, so 0 means
        /// nothing was written.
        /// </summary>
        public int SaveOrUpdate<T>(T item)
        {
            int result = 0;
            try
            {
                lock (locker)
                {
                    result = database.InsertOrReplace(item);
                }
            }
            catch (Exception ex)
            {
                AppLogger.Instance.AddLog(AppLogLevel.Error, "Database", "SaveOrUpdate", ex.Message, ex.StackTrace);
            }
            return result;
        }

        public async Task<int> SaveRollCall(string actionName, int actionTypeId, AttendanceModel attendance, SignatureModel signatureModel)
        {
            // Current time at the current site; it becomes KeyedOn and the fallback HappenedOn
            // below.
            var today = DateTimeCenter.GetSiteTime(App.CurrentSite.Id);

            // The Id joins a fresh GUID with the site and attendance ids; for example, site 7 and
            // attendance 42 give a value ending in _7_42.
            var rollCall = new RollCallTransaction
            {
                IsActive = true,
                Id = Guid.NewGuid() + "_" + App.CurrentSite.Id + "_" + attendance.Id,
                SiteId = App.CurrentSite.Id,
                RetryCount = 0,
                ActionId = actionTypeId,
                AttendanceId = attendance.Id,
                SignInTemperature = attendance.SignInTemperature,
            };

            var rollCallBLL = new RollCallBLL();
            rollCall.KeyedBy = App.CurrentUser.Username;
            rollCall.KeyedOn = today;

            var actionTakenFrom = rollCallBLL.GetActionTakenFrom(actionName);
            // On-site events take the child's actual sign-in or sign-out time when that status
            // applies, or the current site time when there is none (an absence clears it). Pickup
            // and delivery events, and parent sign-outs after pickup, use the current site time.
            if (actionTakenFrom == RollCallBLL.ActionTakenFrom.OnSite)
            {
                if (actionTypeId == (int)RollCallBLL.ActionType.Pickup_ParentSignedOut
                        || actionTypeId == (int)RollCallBLL.ActionType.Pickup_ParentOverride_ParentSignedOut
                        || actionTypeId == (int)RollCallBLL.ActionType.Pickup_DriverMarkedAbsent_ParentSignedOut)
                {
                    rollCall.HappenedOn = today;
                }
                else
                {
                    var status = rollCallBLL.GetStatusFromActionName(actionName);
                    if (status == RollCallBLL.Status.SignedIn)
                    {
                        rollCall.HappenedOn = attendance.ActualStart ?? today;
                    }
                    else if (status == RollCallBLL.Status.SignedOut)
                    {
                        rollCall.HappenedOn = attendance.ActualEnd ?? today;
                    }
                    else
                    {
                        rollCall.HappenedOn = today;
                    }
                }
            }
            else
            {
                rollCall.HappenedOn = today;
            }

            // The action source is read a second time to choose which reason field carries over. A
            // source other than these three cases leaves AbsentReason unset.
            var roleCallBLL = new RollCallBLL();
            // Save Absent reason
            switch (roleCallBLL.GetActionTakenFrom(actionName))
            {
                case RollCallBLL.ActionTakenFrom.OnSite:
                {
                    rollCall.AbsentReason = attendance.AbsentReason;
                    break;
                }

                case RollCallBLL.ActionTakenFrom.Pickup:
                {
                    rollCall.AbsentReason = attendance.NoPickUpReason;
                    break;
                }

                case RollCallBLL.ActionTakenFrom.Delivery:
                {
                    rollCall.AbsentReason = attendance.NoDeliveryReason;
                    break;
                }
            }

            // With no signature, the three signature fields are cleared explicitly.
            if (signatureModel == null)
            {
                rollCall.SignatureImage = null;
                rollCall.ContactId = null;
                rollCall.ContactName = null;
            }
            else
            {
                rollCall.SignatureImage = signatureModel.SignatureImage;
                rollCall.ContactId = signatureModel.ContactId;
                rollCall.ContactName = signatureModel.ContactName;
            }

            // Absence types are signed by the logged-in user's display name. The listed
            // parent-signed types take the signing contact's name, which reads signatureModel, so
            // callers pass a signature for them. Any other action type leaves SignedBy as it was
            // initialised.
            switch (actionTypeId)
            {
                case (int)RollCallBLL.ActionType.OnSite_Absent:
                case (int)RollCallBLL.ActionType.OnSite_ParentOverride_Absent:
                case (int)RollCallBLL.ActionType.Pickup_Absent:
                case (int)RollCallBLL.ActionType.Pickup_ParentOverride_Absent:
                case (int)RollCallBLL.ActionType.Delivery_Absent:
                case (int)RollCallBLL.ActionType.Delivery_ParentOverride_Absent:
                {
                    rollCall.SignedBy = App.CurrentUser.DisplayName;
                    break;
                }

                case (int)RollCallBLL.ActionType.OnSite_NoPickUp_ParentSignedOut:
                case (int)RollCallBLL.ActionType.OnSite_NoPickUp_ParentOverride_ParentSignedOut:
                case (int)RollCallBLL.ActionType.OnSite_NoDelivery_ParentSignedIn:
                case (int)RollCallBLL.ActionType.OnSite_NoDelivery_ParentOverride_ParentSignedIn:
                {
                    rollCall.SignedBy = signatureModel.ContactName;
                    break;
                }

                case (int)RollCallBLL.ActionType.Delivery_DriverMarkedAbsent_ParentSignedIn:
                {
                    rollCall.SignedBy = signatureModel.ContactName;
                    break;
                }
            }

            var result = false;
            try
            {
                // The attendance row and the roll call row are written under one lock but not in
                // one transaction. result turns true only after both writes return.
                lock (locker)
                {
                    // Update UpdatedOn
                    attendance.RollCallUpdatedOn = rollCall.HappenedOn;
                    this.database.InsertOrReplace(attendance.GetAttendance());
                    this.database.InsertOrReplace(rollCall);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                AppLogger.Instance.AddLog(AppLogLevel.Error, "Database", "SaveRollCall", ex.Message, ex.StackTrace);
                result = false;
            }

            // The INSERT check is awaited only after a successful save. The full upload below is
            // started in the background in either case and is not awaited, so this method can
            // return before the upload finishes.
            if (result)
            {
                // Upload data
                await DataSubmission.Instance.Check(DataSubmission.Action.INSERT);
            }
            Task.Run(async () => await DataSubmission.Instance.UploadAll(false));

            // Returns 1 when both rows were written and 0 when either write threw.
            return (result ? 1 : 0);
        }

        /// <summary>
        /// Reloads the stored attendance and copies only the fields listed for the action's source,
        /// leaving the rest of the stored row as it was. A missing row returns true without writing
        /// anything; otherwise the result is true only when Update reports at least one changed
        /// row.
        /// </summary>
        public bool UpdateAttendance(string actionName, AttendanceModel item)
        {
            lock (locker)
            {
                // Find looks up by primary key, so item.Key must hold the stored attendance row's
                // key.
                var attend = this.database.Find<Attendance>(item.Key);

                if (attend == null)
                    return true;

                // Example: a pickup action updates the pickup status, times, signers,
                // NoPickUpReason and pickup absence flag, while ActualStart and all delivery
                // fields keep their stored values. A source outside these cases writes the row
                // back unchanged.
                switch (new RollCallBLL().GetActionTakenFrom(actionName))
                {
                    case RollCallBLL.ActionTakenFrom.OnSite:
                    {
                        attend.AbsentReason = item.AbsentReason;
                        attend.ActualEnd = item.ActualEnd;
                        attend.ActualEndKeyedBy = item.ActualEndKeyedBy;
                        attend.ActualEndKeyedOn = item.ActualEndKeyedOn;
                        attend.ActualStart = item.ActualStart;
                        attend.ActualStartKeyedBy = item.ActualStartKeyedBy;
                        attend.ActualStartKeyedOn = item.ActualStartKeyedOn;
                        attend.Description = item.Description;
                        attend.HasAttended = item.HasAttended;
                        attend.HasPickedUp = item.HasPickedUp;
                        attend.IsMarkedAbsent = item.IsMarkedAbsent;
                        attend.NoPickUpReason = item.NoPickUpReason;
                        attend.RollCallStatus = item.RollCallStatus;
                        attend.SignedBy = item.SignedBy;
                        attend.SignedInBy = item.SignedInBy;

                        break;
                    }

                    case RollCallBLL.ActionTakenFrom.Pickup:
                    {
                        attend.AllowDriverPickup = item.AllowDriverPickup;
                        attend.PickupStatus = item.PickupStatus;
                        attend.PickupSignInBy = item.PickupSignInBy;
                        attend.PickupSignInOn = item.PickupSignInOn;
                        attend.PickupSignOutBy = item.PickupSignOutBy;
                        attend.PickupSignOutOn = item.PickupSignOutOn;
                        attend.NoPickUpReason = item.NoPickUpReason;
                        attend.IsMarkedPickupAbsent = item.IsMarkedPickupAbsent;

                        break;
                    }

                    case RollCallBLL.ActionTakenFrom.Delivery:
                    {
                        attend.AllowDriverDropOff = item.AllowDriverDropOff;
                        attend.DeliveryStatus = item.DeliveryStatus;
                        attend.DeliverySignInBy = item.DeliverySignInBy;
                        attend.DeliverySignInOn = item.DeliverySignInOn;
                        attend.DeliverySignOutBy = item.DeliverySignOutBy;
                        attend.DeliverySignOutOn = item.DeliverySignOutOn;
                        attend.NoDeliveryReason = item.NoDeliveryReason;
                        attend.IsMarkedDeliverAbsent = item.IsMarkedDeliverAbsent;

                        break;
                    }
                }

                // Update writes every mapped column of attend and returns the number of rows it
                // changed.
                var updateResult = this.database.Update(attend);
                if (updateResult > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Follows the same pattern as UpdateAttendance, but only the sign-in temperature is
        /// copied; a missing row also yields true.
        /// </summary>
        public bool UpdateAttendanceTemperature(AttendanceModel item)
        {
            lock (locker)
            {
                var attend = this.database.Find<Attendance>(item.Key);

                if (attend == null)
                    return true;

                attend.SignInTemperature = item.SignInTemperature;

                var updateResult = this.database.Update(attend);
                if (updateResult > 0)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
