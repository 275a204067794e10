// Stand-in for the phone the app runs on: a screen of 1080 x 1920 pixels at density 3, the
// launcher, the permission prompt (it grants), the browser, the dialogs, the camera and the
// person's touch, all in this process. The app's own classes do every job; this only starts them
// and reads back what a person would see.
using System.Diagnostics.Metrics;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Solrebex.Shared;
using Xamarin.Facebook;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

public sealed class Phone : IDevice
{
    static int activeRequests;
    static readonly MeterListener requests;

    // Counts the app's requests under way from before its first one.
    static Phone()
    {
        requests = new MeterListener
        {
            InstrumentPublished = (instrument, listener) =>
            {
                if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                    listener.EnableMeasurementEvents(instrument);
            }
        };
        requests.SetMeasurementEventCallback<long>((_, change, _, _) => Interlocked.Add(ref activeRequests, (int)change));
        requests.Start();
    }

    public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3 };
    public string PackageName { get; private set; }
    /// <summary>Alerts, addresses opened and prompts answered, as they happened.</summary>
    public List<string> Events { get; } = new List<string>();
    public Action<string> Show { get; private set; }

    /// <summary>Starts the app afresh as the launcher does, with dataDir as its personal folder and
    /// apiServer as its server, and waits for it to settle.</summary>
    public static Phone Start(string dataDir, string apiServer, Action<string> show = null)
    {
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("HOME", Path.GetFullPath(dataDir));
        Apps.APIServer = apiServer;
        var app = Assembly.Load("Solrebex.Droid");
        var phone = new Phone
        {
            Show = show ?? (_ => { }),
            PackageName = (string)XDocument.Load(Path.Combine(Path.GetDirectoryName(app.Location), "Properties", "AndroidManifest.xml")).Root.Attribute("package")
        };
        ActivityThread.Launch(phone, app);
        phone.Settle();
        return phone;
    }

    public Permission RequestPermission(string permission)
    {
        Say("[permission] " + permission + ": granted");
        return Permission.Granted;
    }

    public void OpenBrowser(string address) => Say("[browser] " + address);

    public void ShowDialog(string title, string message, string button) => Say($"[alert] {title} {message} [{button}]");

    void Say(string line)
    {
        Events.Add(line);
        Show(line);
    }

    /// <summary>Runs the main looper until no message has come for 100 ms (a request or a task
    /// starts within that) and no request or background work is under way.</summary>
    public void Settle()
    {
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (DateTime.UtcNow < deadline)
            if (!Looper.MainLooper.RunOnce(TimeSpan.FromMilliseconds(100)) && Volatile.Read(ref activeRequests) <= 0 && ThreadPool.PendingWorkItemCount == 0)
                return;
        throw new TimeoutException("the app did not settle");
    }

    public bool IsRunning => ActivityThread.Front != null;
    public FacebookActivity FacebookScreen => ActivityThread.Front as FacebookActivity;
    public Page Page => Forms.CurrentPage;
    public ZXingScannerView Scanner => Page?.Descendants().OfType<ZXingScannerView>().FirstOrDefault(z => z.IsScanning);

    /// <summary>What the page in front shows: its lines of text, and what a person can type into
    /// or tap, in the order they are numbered.</summary>
    public (List<string> Lines, List<View> Controls) Screen()
    {
        var lines = new List<string> { "== " + Page?.GetType().Name };
        var controls = new List<View>();
        if (Page != null)
            Read(Page, lines, controls);
        return (lines, controls);
    }

    static void Read(Element element, List<string> lines, List<View> controls)
    {
        if (element is VisualElement v && !v.IsVisible)
            return;
        string Number(View view)
        {
            controls.Add(view);
            return $"[{controls.Count}] ";
        }
        switch (element)
        {
            case CustomEntry entry:
                lines.Add(Number(entry) + entry.EntryLabel.Text + ": " + (entry.Entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text));
                if (entry.lb_error.IsVisible)
                    lines.Add("    ! " + entry.lb_error.Text);
                return;
            case CustomButton button:
                lines.Add(Number(button) + "(" + button.Text + (button.BackgroundColor == Color.FromHex(COLORS.Gray) ? ", grey)" : ")"));
                return;
            case ZXingScannerView scanner:
                if (scanner.IsScanning)
                    lines.Add("[camera scanning" + (scanner.IsTorchOn ? ", torch on]" : "]"));
                return;
            case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                lines.Add(Number(view) + Describe(view));
                return;
            case Label label:
                if (!string.IsNullOrEmpty(label.Text))
                    lines.Add(label.Text);
                return;
        }
        foreach (var child in element.LogicalChildren)
            Read(child, lines, controls);
    }

    static string Describe(View view)
    {
        if (view is FontIcon icon)
        {
            var name = typeof(ICONS).GetFields().FirstOrDefault(f => string.Equals((string)f.GetValue(null), icon.Text, StringComparison.OrdinalIgnoreCase))?.Name ?? icon.Text;
            return "icon " + name + (icon.TextColor == Color.FromHex(COLORS.Red) ? " (red)" : "");
        }
        var texts = view.Descendants().OfType<Label>().Where(l => l.IsVisible && !string.IsNullOrEmpty(l.Text)).Select(l => l.Text);
        return "card: " + string.Join(" | ", texts);
    }

    /// <summary>A person's tap on a button, icon or card.</summary>
    public void Tap(View view) => Input(() =>
    {
        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
            tap.SendTapped(view);
    });

    public void Type(CustomEntry entry, string text) => Input(() => entry.Text = text);

    /// <summary>What the camera sees, handed to the scanner that is scanning.</summary>
    public bool Scan(string text)
    {
        var scanner = Scanner;
        Input(() => scanner?.Scan(text));
        return scanner != null;
    }

    /// <summary>The phone's back button.</summary>
    public void Back() => Input(() => ActivityThread.Front?.OnBackPressed());

    /// <summary>A person's input, which reaches the app as a message on its main looper.</summary>
    public void Input(Action action)
    {
        Looper.MainLooper.Post(action);
        Settle();
    }
}
