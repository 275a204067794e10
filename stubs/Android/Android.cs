// Stand-in for the Android API (Mono.Android) with only the members that Solrebex.Droid and the other
// stand-ins call. ActivityThread, Looper and IDevice take the place of the operating system: the
// console device in stubs/Device supplies the screen, the permission prompt, the browser and the
// dialogs, and pumps the main looper.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;

namespace Java.Lang
{
    public class Object { }
}

namespace Java.Security
{
    public class MessageDigest
    {
        readonly IncrementalHash hash;
        MessageDigest(HashAlgorithmName name) { hash = IncrementalHash.CreateHash(name); }

        /// <summary>
        /// Only SHA, SHA-1 and SHA-256 exist in this stub, and any other name throws
        /// ArgumentException, whereas Java supports more algorithms and throws
        /// NoSuchAlgorithmException.
        /// </summary>
        public static MessageDigest GetInstance(string algorithm) => algorithm.ToUpperInvariant() switch
        {
            "SHA" or "SHA-1" => new MessageDigest(HashAlgorithmName.SHA1),
            "SHA-256" => new MessageDigest(HashAlgorithmName.SHA256),
            _ => throw new ArgumentException("no such algorithm: " + algorithm)
        };

        public void Update(byte[] input) => hash.AppendData(input);
        public byte[] Digest() => hash.GetHashAndReset();
    }
}

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        readonly JsonObject values;
        public JSONObject(JsonObject values) { this.values = values; }
        public string OptString(string name) => values[name]?.ToString() ?? "";
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string Flashlight = "android.permission.FLASHLIGHT";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Util
{
    public enum Base64Flags { Default = 0 }

    public static class Base64
    {
        /// <summary>
        /// The flags argument is ignored. .NET breaks lines every 76 characters with CRLF, but
        /// Android's Default flag uses LF alone, so output longer than one line differs from
        /// Android's by the carriage returns.
        /// </summary>
        public static string EncodeToString(byte[] input, Base64Flags flags) =>
            Convert.ToBase64String(input, Base64FormattingOptions.InsertLineBreaks) + "\n";
    }

    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v : null;
    }

    /// <summary>The main thread's message queue; awaits on that thread continue through it.</summary>
    public sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly List<Action> idleHandlers = new List<Action>();
        readonly Thread thread = Thread.CurrentThread;

        public static Looper MainLooper { get; private set; }

        /// <summary>Makes the calling thread the main thread, with a new empty queue.</summary>
        public static void PrepareMainLooper()
        {
            MainLooper = new Looper();
            SetSynchronizationContext(MainLooper);
        }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        public void Post(Action action) => queue.Add(action);
        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        /// <summary>Runs when the queue has been emptied (MessageQueue.IdleHandler).</summary>
        public void AddIdleHandler(Action handler) => idleHandlers.Add(handler);

        /// <summary>Runs one message, waiting for it up to timeout, then the idle handlers once the
        /// queue is empty; false when no message came.</summary>
        public bool RunOnce(TimeSpan timeout)
        {
            if (!queue.TryTake(out var message, timeout))
                return false;
            message();
            if (queue.Count == 0)
                foreach (var handler in idleHandlers.ToList())
                    handler();
            return true;
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public PackageManager PackageManager { get; } = new PackageManager();
        public virtual void StartActivity(Intent intent) => Android.App.ActivityThread.Start(this, intent, -1);
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; }
        public Type Component { get; }
        public string DataString { get; set; }

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v : null;
    }
}

namespace Android.Content.PM
{
    [Flags] public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
    public enum ScreenOrientation { Portrait = 1 }
    public enum Permission { Denied = -1, Granted = 0 }
    [Flags] public enum PackageInfoFlags { Signatures = 64 }

    public class Signature
    {
        readonly byte[] bytes;
        public Signature(byte[] bytes) { this.bytes = bytes; }
        public byte[] ToByteArray() => (byte[])bytes.Clone();
    }

    public class PackageInfo
    {
        public Signature[] Signatures { get; set; }
    }

    public class PackageManager
    {
        // The certificate this device signed the installed app with.
        static readonly byte[] certificate = RandomNumberGenerator.GetBytes(256);

        /// <summary>
        /// The signature is random bytes made once per process, so it differs on every run, unlike
        /// the fixed certificate of an installed APK. An unknown package throws
        /// InvalidOperationException here instead of PackageManager.NameNotFoundException.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Android.App.ActivityThread.Device.PackageName)
                throw new InvalidOperationException("package not found: " + packageName);
            return new PackageInfo
            {
                Signatures = flags.HasFlag(PackageInfoFlags.Signatures) ? new[] { new Signature(certificate) } : null
            };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public DisplayMetrics DisplayMetrics => Android.App.ActivityThread.Device.DisplayMetrics;
    }
}

namespace Android.Views
{
    [Flags]
    public enum SystemUiFlags
    {
        HideNavigation = 2, Fullscreen = 4, LayoutStable = 256, Immersive = 2048, ImmersiveSticky = 4096
    }
    public enum StatusBarVisibility { Visible = 0 }
    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024 }

    public class View
    {
        /// <summary>
        /// Setting this only stores the value, and nothing hides or shows the status or navigation
        /// bars as Android would.
        /// </summary>
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }

    public class Window
    {
        public View DecorView { get; } = new View();
        public WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }
}

// Namespaces MainActivity imports without using them.
namespace Android.Widget { public class Toast { } }
namespace Android.Webkit { public class WebView { } }
namespace Android.Media { public class MediaPlayer { } }

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Android.App.ActivityThread.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>The device asks the person; the answer comes later, as on a phone.</summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            Looper.MainLooper.Post(() =>
            {
                var results = permissions.Select(Android.App.ActivityThread.Device.RequestPermission).ToArray();
                for (int i = 0; i < permissions.Length; i++)
                    if (results[i] == Permission.Granted)
                        Android.App.ActivityThread.Granted.Add(permissions[i]);
                activity.OnRequestPermissionsResult(requestCode, permissions, results);
            });
    }
}

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    /// <summary>Not an Android API: what the device running this stand-in supplies.</summary>
    public interface IDevice
    {
        DisplayMetrics DisplayMetrics { get; }
        /// <summary>The package name of the installed app (its manifest's).</summary>
        string PackageName { get; }
        /// <summary>The permission prompt.</summary>
        Permission RequestPermission(string permission);
        void OpenBrowser(string address);
        void ShowDialog(string title, string message, string button);
    }

    public class Activity : Context
    {
        internal Activity caller;
        internal int requestCode = -1;
        Result resultCode = Result.Canceled;
        Intent resultData;

        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        public virtual void OnBackPressed() => Finish();

        public void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.Start(this, intent, requestCode);

        public void SetResult(Result resultCode, Intent data)
        {
            this.resultCode = resultCode;
            resultData = data;
        }

        public virtual void Finish() => ActivityThread.Finish(this);

        internal void DeliverResult() => caller.OnActivityResult(requestCode, resultCode, resultData);
    }

    /// <summary>Not an Android API: runs the activities on the main looper, as the system does.</summary>
    public static class ActivityThread
    {
        static readonly List<Activity> stack = new List<Activity>();
        internal static readonly HashSet<string> Granted = new HashSet<string>();

        public static IDevice Device { get; private set; }
        public static Activity Front => stack.LastOrDefault();

        /// <summary>Starts the app afresh from the activity whose [Activity] says MainLauncher = true.</summary>
        public static void Launch(IDevice device, Assembly app)
        {
            Device = device;
            stack.Clear();
            Looper.PrepareMainLooper();
            var launcher = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Start(null, new Intent(null, launcher), -1);
        }

        internal static void Start(Context from, Intent intent, int requestCode)
        {
            if (intent.Action == Intent.ActionView)
            {
                Device.OpenBrowser(intent.DataString);
                return;
            }
            Looper.MainLooper.Post(() =>
            {
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.caller = from as Activity;
                activity.requestCode = requestCode;
                stack.Add(activity);
                // Only OnCreate, with a null bundle, and OnResume run here. Android also calls
                // OnStart and pauses and stops the activity underneath, which this stub never
                // does.
                activity.OnCreate(null);
                activity.OnResume();
            });
        }

        internal static void Finish(Activity activity) => Looper.MainLooper.Post(() =>
        {
            if (!stack.Remove(activity))
                return;
            if (activity.requestCode >= 0 && stack.Contains(activity.caller))
                activity.DeliverResult();
            // Only a caller that is now on top is resumed. On Android, whichever activity becomes
            // the top resumes, whether or not it started the one that finished.
            if (Front != null && Front == activity.caller)
                Front.OnResume();
        });
    }
}
