// Stand-in for the Plugin.Media plug-in: there is no camera or gallery here, so taking or picking a photo
// returns the newest image file in the folder named by PROVIDER_MEDIA_PICK (none when the folder holds none).
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public bool? AllowCropping { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new FolderMedia();
    }

    internal class FolderMedia : IMedia
    {
        private static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp" };

        private static string Folder => Environment.GetEnvironmentVariable("PROVIDER_MEDIA_PICK");

        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsCameraAvailable => Directory.Exists(Folder ?? "");

        public bool IsPickPhotoSupported => Directory.Exists(Folder ?? "");

        /// <summary>
        /// No camera opens and nothing is saved: unlike the plugin, this just returns the newest
        /// image in the folder.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => PickPhotoAsync(options);

        /// <summary>
        /// PhotoSize and CompressionQuality are ignored here, while the plugin resizes and
        /// compresses by them.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var newest = Directory.EnumerateFiles(Folder)
                .Where(f => imageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderByDescending(File.GetLastWriteTimeUtc)
                .FirstOrDefault();
            return Task.FromResult(newest == null ? null : new MediaFile(newest));
        }
    }
}
