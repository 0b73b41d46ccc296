/*
 * Provides staff rosters and records signature clock-ins and clock-outs. A static Roster cache,
 * shared by all StaffBLL instances, holds the last roster list and its date. GetRoster returns the
 * cache while it is clean and matches the request; otherwise it rebuilds it from the local
 * database for the site's current date, or from the server for other days. Each clock method
 * writes one transaction row and updates the rosters inside a database transaction under
 * Database.locker, marks the cache dirty, and starts a background upload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace Provider
{
    public class StaffBLL : BaseBLL
    {
        /// <summary>
        /// Starts with null Data, so the first GetRoster call always loads.
        /// </summary>
        static Roster rosterData = new Roster { IsDirty = false};
        public void SetRosterDirty(bool dirty)
        {
            // The cache is marked dirty whatever the argument, so passing false does not clear the
            // flag.
            if (rosterData != null) rosterData.IsDirty = true;
        }
        public async Task<Roster> GetRoster(DateTime day, int siteId)
        {


            // The cache is reused only when it has data, is not dirty, is for the same calendar
            // day, is not empty, and holds no staff from another site. An empty list always causes
            // a reload.
            if (rosterData.Data != null && !rosterData.IsDirty && rosterData.Date.Date.Equals(day.Date)
                 && !(rosterData.Data != null && rosterData.Data.Count == 0)
                 && !(rosterData.Data != null && rosterData.Data.Where(x => x.SiteId != siteId).Count() > 0))
            {
                return rosterData;
            }

            var today = DateTimeCenter.GetSiteDate(siteId);
            // day is compared as passed with the site's date. When the two differ in any way,
            // including the time of day, the roster is fetched from the server.
            if (today.Equals(day))
            {
                var local = new StaffDAL(App.DB).GetRosters(day, siteId);
                var result = local.ToList();
                rosterData = new Roster { Date = today, Data = new ObservableCollection<StaffModel>(result), IsDirty = false };
            }
            else
            {
                // For any other day the roster comes from the server, with the date sent as
                // year-month-day text.
                var result = await DataDownload.Instance.FetchStaffRoster(siteId, day.ToString("yyyy-MM-dd"));

                if (result.IsSuccess)
                {
                    // Sorted by start date, then last name, then first name.
                    IList<StaffModel> list = new StaffDAL(App.DB).ConvertToStaffModel(result.Data.Where(x =>  x.IsActive ).OrderBy(x => x.StartDate).ThenBy(x=>x.LastName).ThenBy( x=> x.FirstName).Select(
                        x => x.GetStaffRosterDB()));

                    // Inactive entries were dropped before sorting. The cache stores day.Date, so
                    // a later request at another time on the same day can still match.
                    rosterData = new Roster { Date = day.Date, Data = new ObservableCollection<StaffModel>(list), IsDirty = false };
                }
                else
                {
                    ToastUtil.ShowError(result.ErrorMessage);
                    // On failure the error is shown and the cache is replaced by an empty Roster
                    // with null Data, which the next call treats as a miss.
                    return rosterData = new Roster();
                }
            }

            return rosterData;
        }

        public IList<StaffRoster> GetRostersDB(DateTime day, int siteId)
        {
            var dal = new StaffDAL(App.DB);
            
            // Keeps rosters that both start and end on the requested calendar day, so a shift that
            // crosses midnight is left out.
            return dal.GetRostersDB(siteId).Where(x => x.StartDate.Date.Equals(day.Date) && x.EndDate.Date.Equals(day.Date)).ToList();
        }

        public IList<StaffRoster> GetRosterDbById(int siteId,int rosterId)
        {
            var dal = new StaffDAL(App.DB);
            return dal.GetRostersDB(siteId).Where(x => x.Id == rosterId).ToList();
        }

        public IList<ClockInOutTransaction> GetClockInOutTransaction()
        {
            lock (Database.locker)
            {
                 var connection = App.DB.GetDatabase();
                 // Returns every stored clock transaction, across all sites and staff.
                 return connection.Table<ClockInOutTransaction>().ToList();
            }
        }

        public bool SignatureClockIn(IList<StaffRoster> rosterList, string filename,decimal? temperature)
        {
            lock (Database.locker)
            {
                var connection = App.DB.GetDatabase();
                try
                {
                    connection.BeginTransaction();
                    // Site, staff and roster ids come from the first roster only. An empty list
                    // throws here, which rolls back and returns false.
                    var siteId = rosterList.FirstOrDefault().SiteId;
                    var staffId = rosterList.FirstOrDefault().StaffId;
                    var rosterId = rosterList.FirstOrDefault().Id;

                    var now = DateTimeCenter.GetSiteTime(siteId);

                    var transaction = new ClockInOutTransaction();
                    transaction.ActionId = (int)StaffClockActionId.ClockIn;
                    transaction.ActionType = "ClockIn";
                    transaction.ActionMethod = "Signature";
                    transaction.HappenedOn = now;
                    transaction.RosterId = rosterId;
                    transaction.StaffId = staffId;
                    transaction.SiteId = siteId;
                    transaction.SignatureFilename = filename;
                    transaction.Temperature = temperature;

                    // One transaction row is written for the whole list, while each roster in the
                    // list is updated below.
                    connection.InsertOrReplace(transaction);

                    foreach (var roster in rosterList)
                    {
                        roster.HasAttended = true;
                        // Each roster takes the time of its own site, and ClockOut is cleared so
                        // that this clock-in starts a new session.
                        roster.ClockIn = DateTimeCenter.GetSiteTime(roster.SiteId);
                        roster.ClockInTemperature = temperature;
                        roster.ClockOut = null;
                    }

                    App.DB.GetDatabase().UpdateAll(rosterList,true);
                    if (rosterData != null) rosterData.IsDirty = true;

                    connection.Commit();

                    // Run actual data uploading with latest clockin
                    Task.Run(async () => { await DataSubmission.Instance.UploadAll(false); });
                    // The upload starts after the commit and is not awaited, so true reports only
                    // the local write, not the upload.
                    return true;
                }
                catch (Exception e)
                {
                    // Any exception undoes both the transaction row and the roster updates, and
                    // the caller gets false; the exception is not logged.
                    connection.Rollback();
                    return false;
                }

            }

        }

        public bool SignatureClockOut(IList<StaffRoster> rosterList, string filename, decimal? temperature)
        {
            lock (Database.locker)
            {
                var connection = App.DB.GetDatabase();
                try
                {
                    connection.BeginTransaction();
                    var siteId = rosterList.FirstOrDefault().SiteId;
                    var staffId = rosterList.FirstOrDefault().StaffId;
                    var rosterId = rosterList.FirstOrDefault().Id;

                    var now = DateTimeCenter.GetSiteTime(siteId);

                    var transaction = new ClockInOutTransaction();
                    transaction.ActionId = (int)StaffClockActionId.ClockOut;
                    transaction.ActionType = "ClockOut";
                    transaction.ActionMethod = "Signature";
                    transaction.HappenedOn = now;
                    transaction.RosterId = rosterId;
                    transaction.StaffId = staffId;
                    transaction.SiteId = siteId;
                    transaction.SignatureFilename = filename;
                    transaction.Temperature = temperature;

                    connection.InsertOrReplace(transaction);

                    foreach (var roster in rosterList)
                    {
                        roster.HasAttended = true;
                        // Unlike clock-in, ClockIn is left unchanged here, and HasAttended is set
                        // again.
                        roster.ClockOut = DateTimeCenter.GetSiteTime(roster.SiteId);
                        roster.ClockOutTemperature = temperature;
                    }

                    App.DB.GetDatabase().UpdateAll(rosterList,true);
                    connection.Commit();

                    // Run actual data uploading with latest clockout
                    Task.Run(async () => { await DataSubmission.Instance.UploadAll(false); });

                    // Here the cache is marked dirty after the commit and after the upload starts,
                    // whereas clock-in marks it before the commit.
                    if (rosterData != null) rosterData.IsDirty = true;

                    return true;
                }
                catch (Exception e)
                {
                    connection.Rollback();
                    return false;
                }
            }
        }

        public bool DeleteRosters(int siteId)
        {
            var dal = new StaffDAL(App.DB);
            return dal.DeleteRosters(siteId);
        }

        /// <summary>
        /// Cached roster list for one date; setting IsDirty makes GetRoster reload it.
        /// </summary>
        public class Roster
        {
            public DateTime Date { get; set; }
            public ObservableCollection<StaffModel> Data;
            public bool IsDirty { get; set; }
        }
    }
}
