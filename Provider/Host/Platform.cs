// The platform's stand-in: what the app's Android or iOS head would give Xamarin.Forms and the app
// (platform services, device info, system resources, SQLite, toasts, the push token). No device runs here.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Provider.Interfaces;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Provider.Host
{
    public class Platform : IPlatformServices
    {
        public static UiThread Ui { get; private set; }

        /// <summary>The data folder (database, settings, media), from PROVIDER_DATA.</summary>
        public static string DataFolder { get; private set; }

        /// <summary>Sets Xamarin.Forms and the app's platform services going; call once before new App().</summary>
        public static void Init(string dataFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("PROVIDER_DATA", DataFolder);
            // The app keeps its media under LocalApplicationData, which is the data folder here.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            if (Ui != null) return;
            Ui = new UiThread();
            Ui.Invoke(() =>
            {
                Device.PlatformServices = new Platform();
                Device.Info = new HostDeviceInfo();
                Device.SetIdiom(TargetIdiom.Tablet);
                Device.SetFlowDirection(FlowDirection.LeftToRight);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                DependencyService.Register<ISQLite, HostSQLite>();
                DependencyService.Register<IToast, HostToast>();
                DependencyService.Register<INotification, HostNotification>();
            });
        }

        public bool IsInvokeRequired => !Ui.IsCurrent;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Ui.Enqueue(action);
        public Ticker CreateTicker() => new HostTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: case NamedSize.Subtitle: return 16;
                case NamedSize.Large: case NamedSize.Header: return 20;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => Console.WriteLine("(open " + uri + ")");
        public void QuitApplication() => Environment.Exit(0);
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        /// <summary>Which start of the app this is: a restart ends the timers of the one before, as a new process would.</summary>
        public static int Generation { get; set; }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            var generation = Generation;
            timer = new Timer(_ => Ui.Enqueue(() =>
            {
                if (generation != Generation || !callback()) timer.Dispose();
            }, quiet: true), null, interval, interval);
        }
    }

    public class HostDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1280, 800);
        public override Size ScaledScreenSize => new Size(1280, 800);
        public override double ScalingFactor => 1;
    }

    public class HostTicker : Ticker
    {
        private Timer timer;
        protected override void EnableTimer() => timer = new Timer(_ => Platform.Ui.Enqueue(() => SendSignals(), quiet: true), null, 16, 16);
        protected override void DisableTimer() => timer?.Dispose();
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The local database: one SQLite file in the data folder.</summary>
    public class HostSQLite : ISQLite
    {
        public SQLiteConnection GetConnection() => new SQLiteConnection(Path.Combine(Platform.DataFolder, "provider.db3"));
    }

    /// <summary>A toast is printed on the console.</summary>
    public class HostToast : IToast
    {
        public void ShowToast(string message, double duration) => Console.WriteLine("(toast) " + message);
    }

    /// <summary>Push-token stand-in: a token made once per data folder.</summary>
    public class HostNotification : INotification
    {
        private static string File => Path.Combine(Platform.DataFolder, "push-token");

        public string GetNotificationToken()
        {
            if (!System.IO.File.Exists(File)) System.IO.File.WriteAllText(File, Guid.NewGuid().ToString("N"));
            return System.IO.File.ReadAllText(File);
        }

        /// <summary>A new token, which the platform's token service then registers with the hub, as Android's does.</summary>
        public void ForceRenewTokenForAndroid()
        {
            System.IO.File.Delete(File);
            _ = NotificationUtil.Instance.Install();
        }
    }
}
