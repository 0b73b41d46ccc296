/*
 * Uploads locally stored attendance data to the server and tracks whether anything is still
 * pending. UploadAll is the main entry. It sends parent signature images and then roll calls, then
 * staff signature images and then clock-in/out records. Unless the current page opts out, it then
 * sends unsent head counts and the remaining head count lines, and finally recomputes the
 * pending-data status. Local records are deleted or deactivated only after a successful response,
 * so failed items stay for the next run. One semaphore, shared by UploadAll,
 * UploadSignatureWithRollCall and SendSingleHeadCountLine, keeps their server calls from
 * overlapping, and the enabled flag makes a second foreground UploadAll return at once instead of
 * queueing.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using Provider;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Provider
{
    /// <summary>
    /// Data Submission makes calls to Azure
    /// </summary>
	public class DataSubmission
    {
        /// <summary>
        /// Has a count of 1, so it acts as an async lock. Every method that waits on it releases it
        /// in a finally block.
        /// </summary>
        private SemaphoreSlim async_mutex = new SemaphoreSlim(1);
        /// <summary>
        /// Cleared while a foreground UploadAll runs. It is volatile so a call on another thread
        /// sees the change without locking. Background fetches neither read nor change it.
        /// </summary>
        private volatile bool enabled = true;

        /// <summary>
        /// Check stores the chosen member cast to int, so the declared order matters: 0 none, 1
        /// sync only, 2 data only, 3 both.
        /// </summary>
        public enum HasSyncOrUpload
        {
            NoSyncNoData,
            YesSyncNoData,
            NoSyncYesData,
            YesSyncYesData
        }

        /// <summary>
        /// Tells Check whether to scan local storage: INSERT assumes new data exists, while DELETE
        /// and FORCE_CHECK both scan.
        /// </summary>
        public enum Action
        {
            INSERT,
            DELETE,
            FORCE_CHECK
        }

        private static DataSubmission dataSubmission;

        /// <summary>
        /// Singleton
        /// </summary>
        /// <value>Singleton instance</value>
        public static DataSubmission Instance
        {
            get
            {
                // Created on first access and reused afterwards; the upload methods call their
                // helpers through this same instance.
                if (dataSubmission == null)
                {
                    dataSubmission = new DataSubmission();
                }

                return dataSubmission;
            }
        }


        /// <summary>
        /// Sets App.CurrentDataStatus.SyncAndDataStatus from two flags: whether local data is
        /// pending, and whether the current organisation has a sync. For example, after an INSERT
        /// with no sync, hasDataSubmission is true and hasSync is false, so the status becomes
        /// NoSyncYesData, stored as 2.
        /// </summary>
        public async Task Check(Action type)
        {
            bool hasDataSubmission = false;
            HasSyncOrUpload result = HasSyncOrUpload.NoSyncNoData;

            switch (type)
            {
                case Action.FORCE_CHECK:
                    hasDataSubmission = await CheckFromData();
                    break;
                // An insert has just added a record, so the storage scan is skipped and data is
                // taken as pending.
                case Action.INSERT:
                    hasDataSubmission = true;
                    break;
                case Action.DELETE:
                    hasDataSubmission = await CheckFromData();
                    break;
            }

            var hasSync = NotificationUtil.Instance.HasSyncForCurrentOrg();

            if (!hasDataSubmission && !hasSync)
            {
                result = HasSyncOrUpload.NoSyncNoData;
            }
            else if (!hasDataSubmission && hasSync)
            {
                result = HasSyncOrUpload.YesSyncNoData;
            }
            else if (hasDataSubmission && !hasSync)
            {
                result = HasSyncOrUpload.NoSyncYesData;
            }
            else if (hasDataSubmission && hasSync)
            {
                result = HasSyncOrUpload.YesSyncYesData;
            }

            App.CurrentDataStatus.SyncAndDataStatus = (int)result;
        }

        /// <summary>
        /// Returns true at the first kind of pending item it finds, checked in this order: parent
        /// signature files, roll calls, unsent head counts, head count lines, staff signature
        /// files, staff clock-in/out records. It returns false only when all six are empty. No step
        /// is awaited, so all the work is done before the task is returned.
        /// </summary>
        public async Task<bool> CheckFromData()
        {
            {
                var fileList = MediaStorage.GetInstance(MediaStorage.Type.Signature).GetAllFiles();
                if (fileList.Length > 0)
                {
                    return true;
                }
                AttendanceBLL attendanceBLL = new AttendanceBLL();
                var rollCall = attendanceBLL.GetRollCallList();
                if (rollCall.Count > 0)
                {
                    return true;
                }
            }

            {
                HeadCountDAL headCountDAL = new HeadCountDAL(App.DB);
                HeadCountLineDAL headCountLineDAL = new HeadCountLineDAL(App.DB);
                // Id 0 (not yet on the server) is the same filter the head count upload uses, so the check matches
                // what UploadAll would send.
                var headCounts = headCountDAL.Get(null, 0, null, null);
                if (headCounts.Count > 0)
                {
                    return true;
                }
                // Any line this call returns counts as pending data, whatever head count it
                // belongs to.
                var hcLines = headCountLineDAL.GetLines(null, null, null);
                if (hcLines.Count > 0)
                {
                    return true;
                }
            }

            {
                var fileList = MediaStorage.GetInstance(MediaStorage.Type.StaffSignature).GetAllFiles();
                if (fileList.Length > 0)
                {
                    return true;
                }
                StaffBLL staffBLL = new StaffBLL();
                var staffClockings = staffBLL.GetClockInOutTransaction();
                if (staffClockings.Count() > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uploads all.
        /// </summary>
        /// <returns>The all.</returns>
        public async Task UploadAll(bool isBackgroundFetch = false)
        {
            bool isLocked = false;
            try
            {
                // A foreground call made while another foreground run is active returns here at
                // once. Its finally block then does nothing, because isLocked is still false.
                if (!isBackgroundFetch)
                {
                    if (!enabled)
                    {
                        return;
                    }

                    enabled = false;
                }
                // Every run, a background fetch's too, waits for any other upload that holds the
                // semaphore.
                await async_mutex.WaitAsync();
                isLocked = true;

                // The upload indicator is changed through the main thread. It is set to 1 for the
                // run and back to 0 once the uploads below finish.
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.CurrentDataStatus.IsUploadIndicatorVisibility = 1;
                });

                // upload sync and data that related with staff profile
                await Instance.SendSignatureWithRollCallTransaction();
                await Instance.SendSignatureWithClockInOutTransaction();

                // The as cast yields null when the main page is not a NavigationPage, and in that
                // case head counts are sent.
                NavigationPage navMain = Application.Current.MainPage as NavigationPage;

                IAutoUploadable autoUploadPage = navMain?.CurrentPage as IAutoUploadable;

                // Head counts are sent when the shown page is missing or is not IAutoUploadable,
                // or when that page sets IsHeadCountAllow. New head counts go first, carrying
                // their own lines, so the later line upload skips only lines whose head count is
                // still unsent.
                if (autoUploadPage == null || autoUploadPage.IsHeadCountAllow)
                {
                    await Instance.SendAllNewHeadCount();
                    await Instance.SendAllHeadCountLines();
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    App.CurrentDataStatus.IsUploadIndicatorVisibility = 0;
                });

                await Task.Delay(100);

                // After a 100 ms pause the status is recomputed from local storage, so it reflects
                // whatever the run left behind.
                await Check(Action.FORCE_CHECK);
            }
            finally
            {
                // Only a run that took the semaphore releases it, and only a foreground run
                // re-enables, so background runs never release a lock they didn't take.
                if (isLocked)
                {
                    async_mutex.Release();
                    if (!isBackgroundFetch) enabled = true;
                }
            }
        }

        /// <summary>
        /// Uploads the signature with roll call.
        /// </summary>
        /// <returns>The signature with roll call.</returns>
        public async Task UploadSignatureWithRollCall()
        {
            // Waits for any running UploadAll or single-line send to finish. Unlike UploadAll, it
            // leaves the enabled flag alone and shows no indicator.
            try
            {
                await async_mutex.WaitAsync();
                await Instance.SendSignatureWithRollCallTransaction();
            }
            finally
            {
                async_mutex.Release();
            }
        }

        /// <summary>
        /// Sends all signature.
        /// </summary>
        /// <returns>The all signature.</returns>
		async Task<bool> SendAllSignature(AzureStorage.StorageType storageType, MediaStorage.Type type)
        {
            // Uploads each file in the media folder as a PNG, under its own file name, to the
            // given storage container. A file is deleted locally only after its upload succeeds.
            var storage = MediaStorage.GetInstance(type);
            var signatureFiles = storage.GetAllFiles();
            int total = signatureFiles.Length, numSent = 0;
            bool isFullySuccess = true;

            AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllSignature", "Uploading image count = " + total, "");
            if (total == 0)
            {
                return isFullySuccess;
            }

            foreach (string file in signatureFiles)
            {
                // While offline, files are skipped rather than retried. They stay in the folder
                // and make the result false.
                if (App.Instance.IsConnected())
                {
                    try
                    {
                        using (FileStream stream = File.OpenRead(file))
                        {
                            var isSuccess = await AzureStorage.UploadAsync(storageType, AzureStorage.ContentType.ImagePng, Path.GetFileName(file), stream);

                            if (isSuccess)
                            {
                                storage.DeleteFile(file, isPath: true);
                                numSent++;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // An error opening or uploading a file leaves it in place, and the loop
                        // moves on to the next file.
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllSignature", "File Path = " + file, "");
                    }
                }
            }

            AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllSignature", "signatures sent = " + numSent, "");

            // The result comes from listing the folder again, not from numSent. With 3 files and
            // one failed upload, one file remains and the result is false. Files added during the
            // run also count.
            isFullySuccess = storage.GetAllFiles().Length == 0;

            return isFullySuccess;
        }

        /// <summary>
        /// Sends all roll call transactions
        /// </summary>
        /// <returns>true, if all roll calls were sent, false otherwise.</returns>
        async Task<bool> SendAllRollCall()
        {
            // Posts all roll calls as one JSON list ordered by HappenedOn. An empty list returns
            // true without a request. Being offline or getting a failed response returns false and
            // keeps the records.
            AttendanceBLL attendanceBLL = new AttendanceBLL();
            var rollCallList = attendanceBLL.GetRollCallList();

            string jsonData = JsonConvert.SerializeObject(rollCallList.OrderBy(x => x.HappenedOn).Select(x => new RollCallDTO(x)).ToList());
            HttpRequestClient client = new HttpRequestClient();

            AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllRollCall", "RollCall to be uploaded = " + rollCallList.Count, "");

            if (rollCallList.Count > 0)
            {
                if (App.Instance.IsConnected())
                {
                    var response = await client.PostJsonRequest<string>(Constants.PathUpdateRollCall, jsonData);
                    if (response.IsSuccess)
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllRollCall", "Roll Call uploaded successfully", "");
                        // On success the sent records are passed to DeativeRollCalls; nothing is
                        // removed here.
                        attendanceBLL.DeativeRollCalls(rollCallList);
                    }
                    else
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllRollCall", "Roll Call uploaded failed", response.ErrorMessage);
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sends all staff clocking
        /// </summary>
        /// <returns><c>true</c>, if all staff clocking was sent, <c>false</c> otherwise.</returns>
        public async Task<bool> SendAllStaffClocking()
        {
            // Unlike roll calls, the list is posted even when it is empty, provided the device is
            // online. Offline always returns false.
            StaffBLL staffBLL = new StaffBLL();
            var staffClockings = staffBLL.GetClockInOutTransaction();
            var dto = staffClockings.OrderBy(x => x.HappenedOn).Select(x => new ClockInOutTransactionDTO(x)).ToList();
            string jsonData = JsonConvert.SerializeObject(dto);

            if (App.Instance.IsConnected())
            {
                CommonResult<string> response = await new HttpRequestClient().PostJsonRequest<string>(Constants.PathUpdateStaffClocking, jsonData);
                if (response.IsSuccess)
                {
                    AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllStaffClocking", "Staff Clocking Uploaded successfully", "");
                    // The records to remove are rebuilt from the sent DTOs through GetDB, so they
                    // cover only what was read at the start of this method.
                    var dbClockings = dto.Select(x => x.GetDB()).ToList();
                    new StaffBLL().RemoveAll<ClockInOutTransaction>(dbClockings);
                    return true;
                }
                else
                {
                    AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllStaffClocking", "Staff Clocking uploaded failed", response.ErrorMessage);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false when offline or when any parent signature image remains; roll calls are
        /// sent only once that folder is empty. The status is refreshed only on that path.
        /// </summary>
        async Task<bool> SendSignatureWithRollCallTransaction()
        {
            bool isSent = false;

            if (App.Instance.IsConnected())
            {
                var isFullySent = await SendAllSignature(AzureStorage.StorageType.Parent_Signature, MediaStorage.Type.Signature);

                if (isFullySent)
                {
                    isSent = await SendAllRollCall();
                    await Instance.Check(Action.FORCE_CHECK);
                    return isSent;
                }
            }

            return isSent;
        }

        /// <summary>
        /// Same flow as the roll call variant, applied to staff signature images and clock-in/out
        /// records.
        /// </summary>
        async Task<bool> SendSignatureWithClockInOutTransaction()
        {
            bool isSent = false;

            if (App.Instance.IsConnected())
            {
                var isFullySent = await SendAllSignature(AzureStorage.StorageType.Staff_Signature, MediaStorage.Type.StaffSignature);

                if (isFullySent)
                {
                    isSent = await SendAllStaffClocking();
                    await Instance.Check(Action.FORCE_CHECK);
                    return isSent;
                }
            }

            return isSent;
        }

        /// <summary>
        /// Posts each unsent head count (Id 0) with its lines, and deletes the local head
        /// count and lines on success. Failures leave the records for retry and make the result
        /// false.
        /// </summary>
        public async Task<bool> SendAllNewHeadCount()
        {
            HeadCountLineDAL headCountLineDAL = new HeadCountLineDAL(App.DB);
            HeadCountDAL headCountDAL = new HeadCountDAL(App.DB);
            var headCounts = headCountDAL.GetDTO(0, null);

            var isFullySuccess = true;

            AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllNewHeadCount", "New HeadCount to be uploaded = " + headCounts.Count, "");
            foreach (var hcDTO in headCounts)
            {
                var hcLinesDTO = headCountLineDAL.GetLinesDTO(hcDTO.Guid, null);
                AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllNewHeadCount", "HeadCount Guid = " + hcDTO.Guid + " with lines = " + hcLinesDTO.Count, "");
                // A head count without lines is deleted locally instead of sent, and the run goes
                // on with the next one.
                if (hcLinesDTO.Count == 0)
                {
                    headCountDAL.Delete(hcDTO.HeadCountModel.GetDBHeadCount());
                    continue;
                }
                // The lines are attached to the DTO so that the head count and its lines travel in
                // one request.
                hcDTO.HeadCountLines = hcLinesDTO;
                // Being offline does not stop the loop. Each remaining head count is only marked
                // as failed, so the cleanup of line-less head counts above still runs for later
                // ones.
                if (App.Instance.IsConnected())
                {
                    var jsonData = JsonConvert.SerializeObject(hcDTO);

                    var result = await new HttpRequestClient().PostJsonRequest<HeadCountDTO>(Constants.PathCreateHeadCount, jsonData);

                    if (result.IsSuccess)
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllNewHeadCount", "New HeadCount Saved", "");
                        var model = hcDTO.HeadCountModel;
                        // Deletion uses the models carried by the DTO: first the head count, then
                        // each of its lines one at a time.
                        headCountDAL.Delete(model.GetDBHeadCount());
                        foreach (var dbhcl in hcDTO.HeadCountLinesModel)
                        {
                            headCountLineDAL.Delete(dbhcl.GetDBHeadCountLine());
                        }
                    }
                    else
                    {
                        isFullySuccess = false;
                    }
                }
                else
                {
                    isFullySuccess = false;
                }
            }

            return isFullySuccess;
        }


        public async Task<CommonResult<string>> SendSingleHeadCountLine(HeadCountLineModel hcl)
        {
            // The connection is tested before taking the semaphore, so an offline call returns the
            // No Connection result without waiting for a running upload.
            if (!App.Instance.IsConnected())
            {
                return new CommonResult<string>
                {
                    IsSuccess = false,
                    ErrorMessage = "No Connection",
                    Data = string.Empty
                };
            }

            try
            {
                await async_mutex.WaitAsync();
                // Wrapped in a one-item list because it goes to the same endpoint that
                // SendAllHeadCountLines posts a list to. Nothing local is deleted here; the server
                // response goes back to the caller unchanged.
                var hclDTO = new List<HeadCountLineDTO>
                {
                    new HeadCountLineDTO(hcl)
                };
                var jsonData = JsonConvert.SerializeObject(hclDTO);
                return await new HttpRequestClient().PostJsonRequest<string>(Constants.PathUpdateHeadCountLine, jsonData);
            }
            finally
            {
                async_mutex.Release();
            }
        }

        async Task<bool> SendAllHeadCountLines()
        {
            HeadCountLineDAL headCountLineDAL = new HeadCountLineDAL(App.DB);
            HeadCountDAL headCountDAL = new HeadCountDAL(App.DB);
            // Head counts with Id 0 still stored here failed or were skipped in
            // SendAllNewHeadCount, and their lines are excluded below.
            var localHeadCounts = headCountDAL.GetDTO(0, null);

            var headCountLines = headCountLineDAL.GetLinesDTO(null, true);
            // Scans linearly for each line: a line is kept only if its HeadCountGuid matches none
            // of those head counts.
            headCountLines = headCountLines.Where(x =>
            {
                foreach (var f in localHeadCounts)
                {
                    if (f.Guid.Equals(x.HeadCountGuid))
                    {
                        return false;
                    }
                }
                return true;
            }).ToList();


            // The filtered list is posted even when it is empty. On success exactly those lines
            // are deleted and the result is true; otherwise nothing changes and the result is
            // false.
            if (App.Instance.IsConnected())
            {
                var jsonData = JsonConvert.SerializeObject(headCountLines);
                var result = await new HttpRequestClient().PostJsonRequest<string>(Constants.PathUpdateHeadCountLine, jsonData);

                if (result.IsSuccess)
                {
                    headCountLineDAL.DeleteAll(headCountLines.Select(x => x.HeadCountLineModel.GetDBHeadCountLine()).ToList());
                    return true;
                }
            }

            return false;
        }

        async Task<bool> SendAppLog()
        {
            AttendanceBLL attendanceBLL = new AttendanceBLL();
            var rollCallList = attendanceBLL.GetRollCallList();

            string jsonData = JsonConvert.SerializeObject(rollCallList.OrderBy(x => x.HappenedOn).Select(x => new RollCallDTO(x)).ToList());
            HttpRequestClient client = new HttpRequestClient();

            AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllRollCall", "RollCall to be uploaded = " + rollCallList.Count, "");

            if (rollCallList.Count > 0)
            {
                if (App.Instance.IsConnected())
                {
                    var response = await client.PostJsonRequest<string>(Constants.PathUpdateRollCall, jsonData);
                    if (response.IsSuccess)
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllRollCall", "Roll Call uploaded successfully", "");
                        attendanceBLL.DeativeRollCalls(rollCallList);
                    }
                    else
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "DataSubmission", "SendAllRollCall", "Roll Call uploaded failed", response.ErrorMessage);
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
