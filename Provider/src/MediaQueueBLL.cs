/*
 * Manages queued media entries for a site: reading the queue, recording new entries and fetching
 * queued files from the server into local storage. SaveRemoteImages removes an entry once its file
 * already exists locally, has just been saved, or the server answers not found, and leaves it
 * queued otherwise. Progress is reported once per entry, and a false answer from the callback ends
 * the pass.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Provider.HttpRequestClient;

namespace Provider
{
    public class MediaQueueBLL
    {

        #region Public Methods
        public MediaQueueBLL()
        {
        }

        public IList<MediaQueueData> Get(int siteId)
        {
            MediaQueueDAL mediaQueueDal = new MediaQueueDAL();
            return mediaQueueDal.GetImaegs(siteId);
        }

        public async Task SaveRemoteImages(int siteId, IList<MediaQueueData> mediaList, Func<int, Task<bool>> progress = null)
        {
            var mediaQueueDal = new MediaQueueDAL();
            foreach(MediaQueueData media in mediaList)
            {
                // Entries without a file name are never removed here, but they still count toward
                // progress.
                if (!string.IsNullOrEmpty(media.FileName))
                {
                    MediaStorage mediaStorage = MediaStorage.GetInstance(media.TypeId);
                    if (!mediaStorage.IsFileExist(media.FileName))
                    {
                        // The remote address is built by formatting the storage type's remote
                        // folder pattern with the file name.
                        Response<byte[]> response = await HttpUtil.GetRemoteFile(string.Format(MediaStorage.GetRemoteFolderName(MediaStorage.GetType(media.TypeId)), media.FileName));
                        if (response.StatusCode != System.Net.HttpStatusCode.NotFound)
                        {
                            // SaveFile returning null or an empty string counts as failure, so the
                            // entry stays queued.
                            if (!string.IsNullOrEmpty(await mediaStorage.SaveFile(response.Data, media.FileName)))
                            {
                                mediaQueueDal.Delete<MediaQueueData>(media);
                            }
                        }
                        else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                        {
                            mediaQueueDal.Delete<MediaQueueData>(media);
                        }
                    }
                    else
                    {
                        mediaQueueDal.Delete<MediaQueueData>(media);
                    }
                }

                if(progress != null)
                {
                    // Stopping returns without error, and entries not yet reached stay queued.
                    if(!await progress(1))
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "MediaQueueBLL", "SaveData", "Save Media Content task terminated", "");
                        return;
                    }
                }
            }
        }

        public void SaveData(MediaStorage.Type storageType, MediaQueueData data)
        {
            // The storage type is stored as its integer id, and the creation time uses the entry's
            // own site's local time.
            data.TypeId = (int)storageType;
            data.DateCreated = DateTimeCenter.GetSiteTime(data.SiteId);
            var baseDal = new BaseDAL(App.DB);
            baseDal.SaveOrUpdate(data);
        }
        #endregion
    }
}
