// Stand-in for the Android device, the app's Android head and Xamarin.Forms' Android renderers:
// a main thread with its own loop, the platform services Xamarin.Forms asks for, a frame ticker
// for animations, and Appearing/Disappearing sent to the page that becomes current, as a renderer
// sends them. Nothing is drawn (see README.md).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brinetix;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Droid
{
    /// <summary>The app's UI thread: runs what is posted to it, one at a time.</summary>
    public sealed class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;

        public MainThread()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // An Android app would crash here; the stand-in reports it and goes on.
                    Console.Error.WriteLine("unhandled: " + e);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public T Invoke<T>(Func<T> f)
        {
            if (IsCurrent)
                return f();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            _queue.Add(() =>
            {
                try { done.SetResult(f()); }
                catch (Exception e) { done.SetException(e); }
            });
            try { return done.Task.GetAwaiter().GetResult(); }
            catch (Exception e) { ExceptionDispatchInfo.Capture(e).Throw(); throw; }
        }

        public void Invoke(Action a) => Invoke(() => { a(); return true; });
    }

    public sealed class FrameTicker : Ticker
    {
        private readonly MainThread _main;
        private Timer _timer;

        public FrameTicker(MainThread main) { _main = main; }

        /// <summary>True while an animation runs.</summary>
        public bool Running => _timer != null;

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => _main.Post(s => SendSignals(), null), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    public sealed class PlatformServices : IPlatformServices
    {
        private readonly MainThread _main;

        public PlatformServices(MainThread main) { _main = main; }

        public FrameTicker Ticker { get; private set; }
        public bool IsInvokeRequired => !_main.IsCurrent;
        /// <summary>
        /// Always Light here, whereas Xamarin.Forms on Android reads the theme from the device's
        /// night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _main.Post(s => action(), null);

        public Ticker CreateTicker() => Ticker = new FrameTicker(_main);

        public System.Reflection.Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        /// <summary>Android's sizes in sp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: case NamedSize.Body: case NamedSize.Subtitle: return 16;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _main.Post(s =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void QuitApplication() => Environment.Exit(0);
        /// <summary>
        /// Returns an empty size request for every view, whereas on Android the view's renderer
        /// measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
    }

    public sealed class PhoneInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed 1080x1920 pixels at scale 3, which gives 360x640, whereas on Android these come
        /// from the device's display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    public sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, whereas Android supplies the platform's device styles, such as the
        /// title and body text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public static class Phone
    {
        private static PlatformServices _services;
        private static Page _shown;

        public static MainThread Main { get; private set; }

        /// <summary>True while an animation runs.</summary>
        public static bool Animating => _services.Ticker?.Running == true;

        /// <summary>Turns the phone on: the UI thread, the platform services, tr-TR culture.</summary>
        public static void Init()
        {
            if (Main != null)
                return;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("tr-TR");
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentCulture;
            Main = new MainThread();
            Device.PlatformServices = _services = new PlatformServices(Main);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        /// <summary>
        /// What the Android head does: LoadApplication(new App()), then the app's start and the
        /// first page's Appearing. Popups of an app started before in this process are gone, as
        /// they are in a new process.
        /// </summary>
        public static App Start()
        {
            Init();
            return Main.Invoke(() =>
            {
                foreach (var popup in PopupNavigation.Instance.PopupStack)
                    PopupNavigation.Instance.RemovePageAsync(popup);
                var app = new App();
                app.SendStart();
                var navigation = (NavigationPage)((MasterDetailPage)app.MainPage).Detail;
                navigation.Pushed += (s, e) => ShowCurrent(navigation);
                navigation.Popped += (s, e) => ShowCurrent(navigation);
                navigation.PoppedToRoot += (s, e) => ShowCurrent(navigation);
                _shown = null;
                app.MainPage.SendAppearing();
                ShowCurrent(navigation);
                return app;
            });
        }

        private static void ShowCurrent(NavigationPage navigation)
        {
            if (navigation.CurrentPage == _shown)
                return;
            _shown?.SendDisappearing();
            _shown = navigation.CurrentPage;
            _shown.SendAppearing();
        }
    }
}
