/*
 * Serves site data to the app: access checks for a user, site names and settings, and daily site
 * notes. Most calls are passed to a single SiteDAL created over App.DB in the constructor. Remote
 * settings are fetched over HTTP, saved locally and then read back from the store, so callers get
 * the stored copy. Site notes are saved with an optional progress callback, uploaded to the server
 * and then pulled back down, and filtered by day when they are read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Plugin.Media;

namespace Provider
{
    public class SiteBLL : BaseBLL
    {

        private SiteDAL siteDAL;
        public SiteBLL() 
        {
            siteDAL = new SiteDAL(App.DB);
        }

        /// <summary>
        /// Returns one of three values: null when siteId is not positive or user is null, false
        /// when no AccessSite links the user to the site, and true when one does. newSite carries
        /// that AccessSite, or null.
        /// </summary>
        public bool? IsAccessible(out AccessSite newSite, int siteId, UserModel user)
        {

            AppLogger.Instance.AddLog(AppLogLevel.Information, "LoginPage", "SiteBLL", "user", user == null ? "NULL" : user.DisplayName);

            if (siteId > 0 && user != null)
            {
                newSite = Get(siteId, user.Id);
                if (newSite == null)
                {
                    return false;
                }
                return true;
            }
            newSite = null;
            return null;
        }

        public bool IsInitialDownloaded()
        {
            var setting = siteDAL.GetSetting(App.CurrentSite.Id);
            // Requires App.CurrentSite to be set and a setting row to exist for it, because the
            // setting is read without a check.
            return setting.IsInitialDownload;
        }

        public string GetName(int siteId)
        {
            var site = siteDAL.Get(siteId);
            // An unknown site id gives an empty string rather than null.
            return site != null ? site.Name : "";
        }

        /// <summary>
        /// Deletes the row of a stored item, such as a tapped SiteReference; an item that was never
        /// stored deletes nothing.
        /// </summary>
        public int Remove(object item)
        {
            return siteDAL.Delete(item);
        }

        public AccessSite Get(int siteId, int userId)
        {
            return siteDAL.Get(siteId, userId);
        }

        public IList<AccessSite> GetByUser(int userId)
        {
            return siteDAL.GetByUser(userId);
        }

        public SiteSetting GetSetting(int siteId)
        {
            return siteDAL.GetSetting(siteId);
        }

        public async Task<SiteSetting> GetRemoteSettings(int siteId)
        {
            AppLogger.Instance.AddLog(AppLogLevel.Information, "LoginPage", "SiteBLL", "Download site info: ", Settings.CurrentSiteId.ToString());

            var result = await DownloadSettings(siteId);

            AppLogger.Instance.AddLog(AppLogLevel.Information, "LoginPage", "SiteBLL", "Site Settings downloaded: ", result.IsSuccess.ToString());

            var setting = GetSetting(siteId);

            AppLogger.Instance.AddLog(AppLogLevel.Information, "LoginPage", "SiteBLL", "Get setting from db: ", (setting != null).ToString());
            // Returns the stored setting only when the download succeeded. A failed download gives
            // null even when an older setting is already stored.
            if (result.IsSuccess && setting != null)
            {
                return setting;
            }

            return null;
        }

        public async Task<CommonResult<SiteSetting>> DownloadSettings(int siteId)
        {
            // The site id is formatted into the settings path template.
            var actionUrl = string.Format(Constants.PathGetSiteSetting, siteId);

            var response = await new HttpRequestClient().GetRequest<SiteSettingDTO>(actionUrl);
            var result = new CommonResult<SiteSetting>();
            result.IsSuccess = response.IsSuccess;
            result.ErrorMessage = response.ErrorMessage;

            if (response.IsSuccess)
            {
                // On success the downloaded setting is written first and then read back by its own
                // SiteId, so Data is the stored row. On failure Data stays unset and only the
                // status and error message are copied.
                siteDAL.SaveOrUpdate(response.Data.SiteSetting);
                result.Data = siteDAL.GetSetting(response.Data.SiteSetting.SiteId);
            }

            return result;
        }

        public async Task<CommonResult<bool>> SaveSiteNote(int siteId, IList<SiteNote> noteList, Func<int, Task<bool>> progress = null)
        {
            foreach (var note in noteList)
            {
                App.DB.SaveOrUpdate(note);

                if (progress != null)
                {
                    // The callback receives 1 for each saved note. A false reply returns null, and
                    // the notes already saved stay in place.
                    var result = await progress.Invoke(1);
                    if (!result)
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "SiteBLL", "SaveSiteNote", "Save site note task terminated", "");
                        return null;
                    }
                }
            }

            return new CommonResult<bool>
            {
                IsSuccess = true,
                Data = true
            };
        }

        public async Task<CommonResult<string>> UploadSiteNote(int siteId, DateTime startDate, DateTime endDate, string[] days, string note)
        {
            var noteModel = new SiteNoteSaveDTO
            {
                SiteId = Settings.CurrentSiteId,
                StartDate = startDate.Date,
                EndDate = endDate.Date,
                Note = note,
                Days = days
            };

            var json = JsonConvert.SerializeObject(noteModel);
            var result = await new HttpRequestClient().PostJsonRequest<string>(Constants.PathUploadSiteNote, json);
            if (result.IsSuccess)
            {
                // After a successful post the daily site notes are pulled again so the local copy
                // includes the new note. If that pull fails, the result stays successful but
                // carries the errorNoteNotUpdated message.
                var isSuccess = await DataDownload.Instance.PullData(DataDownload.DownloadType.DailySiteNote, siteId);
                result.ErrorMessage = isSuccess == true ? null : AppResources.errorNoteNotUpdated;
            }
            return result;
        }

        public IList<SiteNoteModel> GetSiteNotes(int siteId, DateTime date)
        {
            var notes = siteDAL.GetActiveSiteNote(siteId);
            return notes.Where(x =>
            {
                // Notes without a date never match. A dated note matches only when its value
                // equals date.Date exactly, so a note date that carries a time of day does not
                // match.
                if (!x.Date.HasValue) return false;
                else return x.Date.Value.Equals(date.Date);
            }).ToList();
        }

    }
}
