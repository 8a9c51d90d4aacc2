// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: it installs Xamarin.Forms' platform
// services for .NET. The thread that calls it is the main (UI) thread: posted work, await
// continuations and timers run there, one at a time, when the screen pumps the queue.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Context = Android.Content.Context;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            MainQueue.Current = new MainQueue();
            SynchronizationContext.SetSynchronizationContext(MainQueue.Current);
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertyStore>();
        }

        private sealed class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != MainQueue.Current.Thread;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => MainQueue.Current.Post(_ => action(), null);

            public Ticker CreateTicker() => new FrameTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            // Android's text sizes, in sp.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Body => 16,
                NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12, _ => 14
            };

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage here");

            // Nothing on this screen is measured in pixels.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

            public void OpenUriAction(Uri uri) => Screen.Note("open: " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback) =>
                Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() => { if (callback()) StartTimer(interval, callback); }));

            public void QuitApplication() => (Context as Android.App.Activity)?.Finish();
        }

        private sealed class FrameTicker : Ticker
        {
            private Timer _timer;

            protected override void EnableTimer() => _timer = new Timer(_ => MainQueue.Current.Post(__ => SendSignals(), null), null, 0, 16);

            protected override void DisableTimer() => _timer?.Dispose();
        }

        private sealed class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        // Application.Properties, kept from one start to the next in the app's private data folder.
        private sealed class PropertyStore : IDeserializer
        {
            private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

            private static string Store => Path.Combine(Context.DataFolder, "PropertyStore.forms");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                if (!File.Exists(Store)) return Task.FromResult<IDictionary<string, object>>(null);
                using (var stream = File.OpenRead(Store))
                    return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(stream));
            }

            // Only plain values (text, numbers, flags) can be kept; as on the phone, other values are not saved.
            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                try
                {
                    using (var stream = new MemoryStream())
                    {
                        Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                        File.WriteAllBytes(Store, stream.ToArray());
                    }
                }
                catch (SerializationException) { }
                return Task.CompletedTask;
            }
        }

        private sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class MainQueue : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

        internal static MainQueue Current { get; set; }
        internal Thread Thread { get; } = Thread.CurrentThread;

        public override void Post(SendOrPostCallback d, object state) => _work.Add(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        // Runs one piece of posted work, waiting up to `wait` for it; false if none came.
        internal bool RunOne(TimeSpan wait)
        {
            if (!_work.TryTake(out var work, wait)) return false;
            Guard(work);
            return true;
        }

        internal void RunFor(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            for (TimeSpan left; (left = end - DateTime.UtcNow) > TimeSpan.Zero;) RunOne(left);
        }

        // Runs posted work until none has come for a tenth of a second (at most ten seconds).
        internal void RunUntilQuiet()
        {
            for (var end = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < end && RunOne(TimeSpan.FromMilliseconds(100));) { }
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (!AndroidEnvironment.Raise(e)) throw;
            }
        }
    }
}
