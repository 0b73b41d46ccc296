using System;
using System.IO;
using System.Threading.Tasks;

namespace Provider
{
    /// <summary>
    /// Media storage.
    /// Allows the support to deal with media files locally
    /// </summary>
    public class MediaStorage
    {
        /// <summary>
        /// The numeric values are persisted or passed as type ids, and GetType maps them back, so
        /// values must not change.
        /// </summary>
        public enum Type
        {
            None = -1,
            Signature = 0,
            ChildProfile = 1,
            ContactProfile = 2,
            ChildDoc = 3,
            ChildContactDoc = 4, // Child custody document
            StaffProfile = 5,
            StaffSignature = 6,
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns>The instance.</returns>
        public static MediaStorage GetInstance(Type type)
        {
            MediaStorage storage = new MediaStorage();
            string local = GetLocalFolderName(type);
            if (local == null)
            {
                return null;
            }
            storage.CreateDirectory(local);
            return storage;
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns>The instance.</returns>
        /// <param name="typeId">Type id.</param>
        public static MediaStorage GetInstance(int typeId)
        {
            Type type = GetType(typeId);
            return GetInstance(type);
        }

        /// <summary>
        /// Path this instance.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets all files.
        /// </summary>
        /// <returns>The all files.</returns>
        public string[] GetAllFiles()
        {
            return Directory.GetFiles(Path);
        }

        /// <summary>
        /// Creates the directory.
        /// </summary>
        /// <param name="folder">Folder.</param>
        public void CreateDirectory(string folder)
        {
            string dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), folder);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            Path = dir;
        }

        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="file">File.</param>
        public void DeleteFile(string file, bool isPath = false)
        {
            string fullPath = isPath ? file : GetFullPath(file);
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        /// <summary>
        /// Gets the full path.
        /// </summary>
        /// <returns>The full path.</returns>
        /// <param name="filename">Filename.</param>
        public string GetFullPath(string filename)
        {
            // Joined with '/' rather than Path.Combine. Fine on Android and iOS, where '/' is the
            // separator.
            return $"{Path}/{filename}";
        }

        /// <summary>
        /// Determines whether file is exist the specified filename.
        /// </summary>
        /// <returns><c>true</c> if this instance is exist the specified filename; otherwise, <c>false</c>.</returns>
        /// <param name="filename">Filename.</param>
        public bool IsFileExist(string filename)
        {
            return File.Exists(System.IO.Path.Combine(Path, filename));
        }

        /// <summary>
        /// Saves the file.
        /// </summary>
        /// <returns>The file.</returns>
        /// <param name="buffer">Buffer.</param>
        /// <param name="fileName">File name.</param>
        public async Task<string> SaveFile(byte[] buffer, string fileName)
        {
            string fullPath = System.IO.Path.Combine(Path, fileName);

            if (buffer == null || buffer.Length == 0)
            {
                return null;
            }

            try
            {
                using (FileStream fileHandler = File.Create(fullPath))
                {
                    try
                    {
                        await fileHandler.WriteAsync(buffer, 0, buffer.Length);
                        return fullPath;
                    }
                    catch (Exception e)
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Error, nameof(MediaStorage), nameof(SaveFile), e.Message, e.StackTrace);
                        // A partly written file would pass for the saved media on the next run.
                        fileHandler.Dispose();
                        File.Delete(fullPath);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.Instance.AddLog(AppLogLevel.Error, nameof(MediaStorage), nameof(SaveFile), ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Gets the name of the folder.
        /// </summary>
        /// <returns>The folder name.</returns>
        /// <param name="type">Type.</param>
        public static string GetLocalFolderName(Type type)
        {
            switch (type)
            {
                case Type.Signature:
                    return Constants.FolderSignatureImage;
                case Type.ChildProfile:
                    return Constants.FolderChildProfileImage;
                case Type.ContactProfile:
                    return Constants.FolderContactImage;
                case Type.ChildContactDoc:
                    return Constants.FolderChildContactDoc;
                case Type.ChildDoc:
                    return Constants.FolderChildDoc;
                case Type.StaffProfile:
                    return Constants.FolderStaffProfileImage;
                case Type.StaffSignature:
                    return Constants.FolderStaffSignatureImage;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Profile types share one remote root. Signatures, None and anything else give an empty
        /// string.
        /// </summary>
        public static string GetRemoteFolderName(Type type)
        {
            string folder = "";
            switch (type)
            {
                case Type.ChildProfile:
                case Type.ContactProfile:
                case Type.StaffProfile:
                    folder = Constants.MediaRoot;
                    break;
                case Type.ChildContactDoc:
                    folder = Constants.MediaCustodyRoot;
                    break;
                case Type.ChildDoc:
                    folder = Constants.MediaChildMedicalRoot;
                    break;
                default:
                    folder = "";
                    break;
            }

            return folder;
        }

        /// <summary>
        /// A bare GUID with no extension; callers add any extension they need.
        /// </summary>
        public static string GenerateNewFilename()
        {
            return $"{Guid.NewGuid().ToString()}";
        }

        /// <summary>
        /// Gets the folder.
        /// </summary>
        /// <returns>The folder.</returns>
        /// <param name="type">Type.</param>
        public static string GetLocalFolderPath(Type type)
        {
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), MediaStorage.GetLocalFolderName(type));
        }

        /// <summary>
        /// Gets the file path.
        /// </summary>
        /// <returns>The file path.</returns>
        /// <param name="fileName">File name.</param>
        public static string GetLocalFilePath(Type type, string fileName)
        {
            return System.IO.Path.Combine(GetLocalFolderPath(type), fileName);
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <returns>The type.</returns>
        /// <param name="typeId">Type id.</param>
        public static Type GetType(int typeId)
        {
            Type type = Type.None;
            switch (typeId)
            {
                case (int)Type.Signature:
                    type = Type.Signature;
                    break;
                case (int)Type.ChildProfile:
                    type = Type.ChildProfile;
                    break;
                case (int)Type.ContactProfile:
                    type = Type.ContactProfile;
                    break;
                case (int)Type.ChildDoc:
                    type = Type.ChildDoc;
                    break;
                case (int)Type.ChildContactDoc:
                    type = Type.ChildContactDoc;
                    break;
                case (int)Type.StaffProfile:
                    type = Type.StaffProfile;
                    break;
                case (int)Type.StaffSignature:
                    type = Type.StaffSignature;
                    break;
            }
            return type;
        }

        public static void Delete(Type type, string filename)
        {
            string filePath = System.IO.Path.Combine(GetLocalFolderPath(type), filename);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Removes only the known media folders under local application data and leaves other
        /// folders there. Returns false and logs if any deletion throws; folders deleted before the
        /// failure stay deleted.
        /// </summary>
        public static bool DeleteAll()
        {
            try
            {
                // Получим все директории в локальном хранилище
                string[] fileArray = Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

                // По всем директориям
                foreach (var file in fileArray)
                {
                    // Проверим что это директория а не файл
                    if (Directory.Exists(file))
                    {
                        string fileName = new DirectoryInfo(file).Name;

                        // Если директория ChildMedical или ChildProfile или Signature или Contact, то удалим
                        if (fileName.Equals(MediaStorage.GetLocalFolderName(Type.Signature))
                            || fileName.Equals(MediaStorage.GetLocalFolderName(Type.ChildContactDoc))
                            || fileName.Equals(MediaStorage.GetLocalFolderName(Type.ChildDoc))
                            || fileName.Equals(MediaStorage.GetLocalFolderName(Type.ChildProfile))
                            || fileName.Equals(MediaStorage.GetLocalFolderName(Type.ContactProfile))
                            || fileName.Equals(MediaStorage.GetLocalFolderName(Type.StaffProfile))
                            || fileName.Equals(MediaStorage.GetLocalFolderName(Type.StaffSignature))
                            )
                        {
                            Directory.Delete(file, true);
                        }
                    }
                }

                return true;
            }
            // Если удаление не удалось - сообщим и вернем false
            catch (Exception e)
            {
                AppLogger.Instance.AddLog(AppLogLevel.Error, nameof(MediaStorage), nameof(DeleteAll), e.Message, e.StackTrace);
                return false;
            }
        }
    }
}
