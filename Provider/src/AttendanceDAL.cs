/*
 * Reads and prunes the local attendance, roll-call and missing-signature tables for one site.
 * Every method takes the static Database.locker, so its queries are serialized with the rest of
 * BaseDAL and with every other DAL instance. Site ids are formatted straight into the SQL text,
 * and all other values are bound as ? parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class AttendanceDAL : BaseDAL
    {
        /// <summary>
        /// Always works on the shared App.DB database.
        /// </summary>
        public AttendanceDAL() : base(App.DB)
        {
        }

        /// <summary>
        /// Finds the newest UpdatedOn among the rows for the site's current local day, so that
        /// later changes can be fetched from that point.
        /// </summary>
        public DateTime GetMaxUpdatedOn(int siteId)
        {
            var date = DateTime.UtcNow;
            lock (Database.locker)
            {
                // The day comes from DateTimeCenter for the site, so the UTC value given to date
                // above is replaced before it is used.
                date = DateTimeCenter.GetSiteDate(siteId);
                List<Attendance> attendances = dbProvider.GetDatabase().Table<Attendance>().Where(x => x.SiteId == siteId && x.Day == date).ToList();
                // With no rows for that day the result is Constants.MinimumDateString, so the
                // caller gets the earliest possible date.
                if (attendances == null || (attendances != null && attendances.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                // UpdatedOn is a string. A null value counts as the minimum date, and a value that
                // cannot be parsed throws.
                return attendances.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
            }
        }

        /// <summary>
        /// Returns only active roll-call transactions. The connection is fetched before the lock is
        /// taken, but the query runs inside it.
        /// </summary>
        public IList<RollCallTransaction> GetRollCall()
        {
            var connection = dbProvider.GetDatabase();
            lock (Database.locker)
            {
                var query = "SELECT r.Id,r.IsActive, r.SiteId, r.ActionId, r.AttendanceId, r.HappenedOn, r.KeyedOn, r.KeyedBy, " +
                         "r.SignedBy, r.SignatureImage, r.ContactId, r.ContactName, r.AbsentReason, r.Note, r.SignInTemperature, r.IsImageUploaded, r.RetryCount, r.Error " +
                         "FROM RollCallTransaction r WHERE r.IsActive = 1";
                return connection.Query<RollCallTransaction>(query);
            }
        }
        /// <summary>
        /// Removes the site's attendance rows from days before dateTime. Because .Date drops the
        /// time, rows on dateTime's own day are kept.
        /// </summary>
        public int Delete(int siteId, DateTime dateTime)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();
                var query = "DELETE FROM Attendance WHERE SiteId = ? AND Day < ?";
                return connection.Execute(query, siteId, dateTime.Date);
            }
        }

        public int DeleteAll(int siteId)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();
                var query = "DELETE FROM Attendance WHERE SiteId = ?";
                return connection.Execute(query, siteId);
            }
        }

        /// <summary>
        /// active picks which set is cleared: true removes the pending, active transactions and
        /// false removes the inactive ones.
        /// </summary>
        public int DeleteAllRollCall(bool active)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();
                var query = "DELETE FROM RollCallTransaction WHERE IsActive = ?";
                return connection.Execute(query, active);
            }
        }

        /// <summary>
        /// isActive is bound twice: when it is null, the "? IS NULL" part matches every row, and
        /// otherwise only rows whose IsActive equals it are returned.
        /// </summary>
        public IList<AttendanceModel> Get(int siteId, DateTime selectedDate, bool? isActive = null)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();

                var query = "SELECT * FROM Attendance A WHERE A.Day = ? AND A.SiteId = {0} AND (? IS NULL OR ? = A.IsActive)";
                query = String.Format(query, siteId);
                return connection.Query<AttendanceModel>(query, selectedDate, isActive, isActive);
            }
        }

        /// <summary>
        /// Joins Child and Parent so that only one parent's active missing-signature rows are
        /// returned, and all three tables must belong to the same site.
        /// </summary>
        public IList<AttendanceModel> GetMissingSignatureAttendances(int siteId, int parentId)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();

                var query = "SELECT A.Id, A.ChildId, C.ParentId, A.FirstName, A.LastName, C.PhotoName, C.DOB, C.Classroom, C.HasNonAuthPickup, " +
                            "C.HasMedicalCondition, C.HasDietary, A.Day, A.BookedStart, A.BookedEnd, A.ActualStart, A.ActualEnd, A.ProgramCategoryTypeId, A.ProgramCategoryId, A.ProgramCategoryCode,A.ProgramCategoryName,  " +
                            "A.SignInMethodId, A.SignOutMethodId, A.AllowDriverPickup, A.AllowOnsitePickup, A.ProgramId, A.ProgramName, A.SptId, A.SptName, A.SessionId, A.SessionName, A.HasAttended, A.AbsentReason, A.IsMarkedAbsent, A.NoPickUpReason, " +
                            "A.Description, A.HasPickedUp, A.SignedBy, A.SignedInBy, A.DayIndex, A.RollCallStatus, A.BookingStatus, A.IsActive, A.Key, A.SiteId, A.Id" +
                            " FROM MissingSignatureAttendance A " +
                            "INNER JOIN Child C ON A.ChildId = C.Id " +
                            "INNER JOIN Parent P ON P.Id = C.ParentId " +
                            "WHERE P.Id = ? AND C.SiteId = {0} AND A.SiteId = {0} AND P.SiteId = {0} AND A.IsActive = 1";
                query = String.Format(query, siteId);
                return connection.Query<AttendanceModel>(query, parentId);
            }
        }

        /// <summary>
        /// Deletes by the attendance's Key. The statement is run through ExecuteScalar and its
        /// result is not used.
        /// </summary>
        public void DeleteMissingSignature(Attendance attendance)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();

                var query = "DELETE FROM MissingSignatureAttendance WHERE Key = ?";
                connection.ExecuteScalar<MissingSignatureAttendance>(query, attendance.Key);
            }
        }
    }
}
