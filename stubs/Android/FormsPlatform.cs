// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init and FormsAppCompatActivity, doing for the
// real Xamarin.Forms 5 core what the Android platform does, with the console device in place of the
// renderers: platform services on the main looper, alerts shown as the device's dialogs, and
// Appearing/Disappearing sent whenever the page in front changes.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object alertSubscriber = new object();
        static Page shown;

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices(activity);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();

            MessagingCenter.Unsubscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName, (page, args) =>
            {
                ActivityThread.Device.ShowDialog(args.Title, args.Message, args.Cancel ?? args.Accept);
                // Only one button is shown, Cancel when it is given and Accept otherwise, and the
                // answer is fixed: a two-button alert always gets false and a one-button alert
                // gets true. Xamarin.Forms on Android shows both buttons and reports which one was
                // pressed.
                args.SetResult(args.Cancel == null);
            });

            shown = null;
            Looper.MainLooper.AddIdleHandler(SendPageChanges);
        }

        /// <summary>The page in front of the app: the top of the main navigation stack.</summary>
        public static Page CurrentPage
        {
            get
            {
                var page = Application.Current?.MainPage;
                return page is NavigationPage nav ? nav.CurrentPage : page;
            }
        }

        // What the renderers do when a page is shown or hidden.
        static void SendPageChanges()
        {
            var front = CurrentPage;
            if (front == shown)
                return;
            shown?.SendDisappearing();
            shown = front;
            if (front == null)
                return;
            front.IsPlatformEnabled = true;
            front.SendAppearing();
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class AndroidPlatformServices : IPlatformServices
        {
            readonly Context context;
            public AndroidPlatformServices(Context context) { this.context = context; }

            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Always Light, whereas the Android platform follows the device's dark or light
            /// setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                var looper = Looper.MainLooper;
                Timer timer = null;
                timer = new Timer(_ => looper.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            public void OpenUriAction(Uri uri) =>
                context.StartActivity(new Intent(Intent.ActionView) { DataString = uri.AbsoluteUri });

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) =>
                string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 12,
                NamedSize.Medium => 16,
                NamedSize.Large => 20,
                NamedSize.Title => 24,
                _ => 14
            };

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                new HttpClient().GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// Every view measures at most 100 by 40, taking the constraint when it is smaller,
            /// without looking at its content, whereas the Android platform measures the native
            /// control.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));

            public void QuitApplication() => (context as Activity)?.Finish();

            public IIsolatedStorageFile GetUserStoreForApplication() =>
                new IsolatedStorage(System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication());

            // No animations on this device.
            public Ticker CreateTicker() => throw new NotSupportedException();
        }

        class IsolatedStorage : IIsolatedStorageFile
        {
            readonly System.IO.IsolatedStorage.IsolatedStorageFile store;
            public IsolatedStorage(System.IO.IsolatedStorage.IsolatedStorageFile store) { this.store = store; }

            public Task CreateDirectoryAsync(string path)
            {
                store.CreateDirectory(path);
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(store.DirectoryExists(path));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(store.FileExists(path));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(store.GetLastWriteTime(path));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(store.OpenFile(path, mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(store.OpenFile(path, mode, access, share));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application application;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application) => this.application = application;

        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }
    }
}
