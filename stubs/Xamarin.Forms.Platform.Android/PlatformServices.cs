// Part of the stand-in for Xamarin.Forms.Platform.Android: the services Xamarin.Forms Core asks the platform for
// (IPlatformServices, Ticker, DeviceInfo, ISystemResourcesProvider, IDeserializer), headless.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class HeadlessPlatformServices : IPlatformServices
    {
        readonly UiDispatcher _ui;
        public HeadlessPlatformServices(UiDispatcher ui) { _ui = ui; }

        public List<Uri> OpenedUris { get; } = new List<Uri>();
        public bool QuitRequested { get; private set; }

        public bool IsInvokeRequired => !_ui.IsOnUiThread;
        /// <summary>
        /// The theme is always Light here, whatever the device setting, unlike Android, which
        /// reports the system's light or dark mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _ui.Post(_ => action(), null);
        public Ticker CreateTicker() => new HeadlessTicker(_ui);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input)
        {
            var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(input ?? ""));
            var sb = new StringBuilder();
            foreach (var b in bytes) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        /// <summary>
        /// Gives the same SHA-256 digest as GetHash (64 hex characters), not an MD5 digest (32).
        /// </summary>
        public string GetMD5Hash(string input) => GetHash(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Any download throws here; Xamarin.Forms on Android fetches the URI.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            throw new NotSupportedException("No downloads on the headless phone: " + uri);

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("No isolated storage on the headless phone.");

        /// <summary>
        /// The URI is only recorded in OpenedUris; on Android it opens in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => OpenedUris.Add(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => _ui.StartTimer(interval, callback);

        public void QuitApplication() => QuitRequested = true;

        /// <summary>
        /// Every native view measures a fixed 100 by 40, whatever the constraints, unlike Android,
        /// which measures the real view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 40));
    }

    /// <summary>Animations jump to their end on the next pump.</summary>
    sealed class HeadlessTicker : Ticker
    {
        readonly UiDispatcher _ui;
        public HeadlessTicker(UiDispatcher ui) { _ui = ui; }
        protected override void EnableTimer() => _ui.Post(_ => SendFinish(), null);
        protected override void DisableTimer() { }
    }

    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties kept in a file, as DataContract XML like the real platforms. Synchronous on purpose.</summary>
    sealed class FilePropertiesStore : IDeserializer
    {
        readonly string _path;
        public FilePropertiesStore(string path) { _path = path; }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = new Dictionary<string, object>();
            if (File.Exists(_path) && new FileInfo(_path).Length > 0)
            {
                using var stream = File.OpenRead(_path);
                var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                result = (IDictionary<string, object>)serializer.ReadObject(stream) ?? new Dictionary<string, object>();
            }
            return Task.FromResult(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(_path));
            Directory.CreateDirectory(dir);
            var temp = _path + ".tmp";
            using (var writer = XmlWriter.Create(temp, new XmlWriterSettings { Indent = true }))
            {
                var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                serializer.WriteObject(writer, new Dictionary<string, object>(properties));
            }
            File.Move(temp, _path, true);
            return Task.CompletedTask;
        }
    }
}
