using System;

namespace Provider
{
    /// <summary>
    /// Description: Contains Azure Storage related declerations
    /// </summary>
    public static class AzureStorage
    {
        /// <summary>
        /// Declare content type of your container
        /// </summary>
        public enum ContentType
        {
            /// <summary>
            /// Provide image/png as a content type of storage container
            /// </summary>
            ImagePng
        }

        /// <summary>
        /// get content type by provided enum
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetContentType(ContentType type)
        {
            switch (type)
            {
                case ContentType.ImagePng:
                    return "image/png";
            }
            // Any ContentType without a case falls through to an empty string, which is then set
            // as the blob's content type.
            return "";
        }

        /// <summary>
        /// The underlying values are 0 and 50, so code that stores or compares these as numbers
        /// must use those values, not positions.
        /// </summary>
        public enum StorageType
        {
            Parent_Signature = 0,
            Staff_Signature = 50,
        }

        /// <summary>
        /// Gets the Storage endpoint/connection string
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                if (Environment.GetEnvironmentVariable("PROVIDER_STORAGE") is string storage) return storage;
                if (Constants.IsProduction)
                {
                    return Constants.Prod_StorageEndpoint;
                }
                else
                {
                    return Constants.Dev_StorageEndpoint;
                }
            }
        }

        /// <summary>
        /// returns cloud blob container as per provided type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetName(StorageType type)
        {
            switch (type)
            {
                case StorageType.Parent_Signature:
                    if (!Constants.IsProduction)
                        return Constants.Dev_ParentSignatureContainer;
                    else
                        return Constants.Prod_ParentSignatureContainer;
                case StorageType.Staff_Signature:
                    if (!Constants.IsProduction)
                        return Constants.Dev_StaffSignatureContainer;
                    else
                        return Constants.Prod_StaffSignatureContainer;
            }
            // A StorageType with no case yields an empty name; the container reference is then
            // built from an empty string.
            return "";
        }

        /// <summary>
        /// A new account and blob client are parsed on every call; a malformed connection string
        /// throws here, inside the caller's try block.
        /// </summary>
        private static Microsoft.WindowsAzure.Storage.Blob.CloudBlobContainer GetBlobContainer(StorageType type)
        {

            var containerName = GetName(type);
            // Retrieve storage account from connection string.
            var storageAccount = Microsoft.WindowsAzure.Storage.CloudStorageAccount.Parse(ConnectionString);

            // Create the blob client.
            var blobClient = storageAccount.CreateCloudBlobClient();

            // Retrieve reference to a previously created container.
            return blobClient.GetContainerReference(containerName.ToLower());
        }

        /// <summary>
        /// uploads the provided stream to storage server
        /// </summary>
        /// <param name="type"></param>
        /// <param name="contentType"></param>
        /// <param name="name"></param>
        /// <param name="stream"></param>
        /// <returns>true if uploaded successfully; false on error</returns>
        public static async System.Threading.Tasks.Task<bool> UploadAsync(StorageType type, ContentType contentType, string name, System.IO.Stream stream)
        {
            try
            {
                // A null stream returns false without logging, unlike a thrown failure.
                if (stream != null)
                {
                    var container = GetBlobContainer(type);
                    var blockBlob = container.GetBlockBlobReference(name);

                    // The content type is set before upload so it is sent with the blob rather
                    // than needing a separate properties call.
                    blockBlob.Properties.ContentType = GetContentType(contentType);

                    await blockBlob.UploadFromStreamAsync(stream);

                    return true;
                }
                return false;
            }
            catch (System.Exception ex)
            {
                AppLogger.Instance.AddLog(AppLogLevel.Error, "AzureStorage", "UploadAsync", "File Path = " + name + ": " + ex.Message, ex.StackTrace);
                return false;
            }
        }
    }
}
