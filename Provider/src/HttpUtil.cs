/*
 * Thin helpers over HttpRequestClient. One downloads a remote file as bytes. The other pair posts
 * an IUploadable as JSON, optionally filling it first with a local file's Base64 content and name.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using static Provider.HttpRequestClient;

namespace Provider
{
    public static class HttpUtil
    {
        public static async Task<Response<byte[]>> GetRemoteFile(string url)
        {
            return await new HttpRequestClient().GetByteArrayRequest(url);
        }

        /// <summary>
        /// Returns false, without any request, for a missing file or a first read of zero bytes.
        /// The whole file is read with a single Read call into a buffer sized to its length.
        /// </summary>
        public static async Task<bool> Upload(string fileLocation, IUploadable uploadModel)
        {
            if (!System.IO.File.Exists(fileLocation))
            {
                return false;
            }

            using (System.IO.FileStream stream = System.IO.File.OpenRead(fileLocation))
            {
                var _bytes = new byte[stream.Length];

                if (stream.Read(_bytes, 0, _bytes.Length) > 0)
                {
                    var fileName = System.IO.Path.GetFileName(fileLocation);
                    uploadModel.DataUri = System.Convert.ToBase64String(_bytes);
                    uploadModel.FileName = fileName;
                    return await Upload(uploadModel);
                }
            }
            return false;
        }

        public static async Task<bool> Upload(IUploadable uploadModel)
        {
            string jsonData = JsonConvert.SerializeObject(uploadModel);
            HttpRequestClient httpClientRequest = new HttpRequestClient();
            // Posts to the model's own Url; any non-success response gives false.
            var response = await httpClientRequest.PostJsonRequest<string>(uploadModel.Url, jsonData);
            if (response.IsSuccess)
            {
                return true;
            }

            return false;
        }
    }
}
