using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Solrebex.Shared;
using Xamarin.Forms;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the app on the device stand-in, against one API server replacement and one data
/// folder for the whole test run, and drives it by what the screen shows.</summary>
public abstract class AppTest
{
    protected static readonly string Api = ApiServer.StartAsync("http://127.0.0.1:0").GetAwaiter().GetResult();
    protected static readonly string Data = Path.Combine(Path.GetTempPath(), "solrebex-tests-" + Environment.ProcessId);
    protected static string AuthFile => Path.Combine(Data, "Documents", "DATA", "auth.bin");
    protected Phone Phone;

    // The test runner keeps some pool threads waiting; the app and the server need their own.
    static readonly bool threads = ThreadPool.SetMinThreads(16, 16);

    /// <summary>Runs a test on a thread of its own, which becomes the app's main thread.</summary>
    protected static Task OnPhone(Action test)
    {
        var done = new TaskCompletionSource();
        new Thread(() =>
        {
            try { test(); done.SetResult(); }
            catch (Exception e) { done.SetException(e); }
        }).Start();
        return done.Task;
    }

    /// <summary>Starts the app; fresh, as just installed (no saved token, no signed-in user).</summary>
    protected void Start(bool fresh = true)
    {
        if (fresh)
        {
            if (File.Exists(AuthFile))
                File.Delete(AuthFile);
            Apps.LoginUser = null;
        }
        Phone = Phone.Start(Data, Api);
    }

    protected string PageName => Phone.Page.GetType().Name;
    protected List<string> Lines => Phone.Screen().Lines;
    protected bool Shows(string text) => Lines.Any(l => l.Contains(text));
    protected string LastEvent => Phone.Events.LastOrDefault();

    protected View Control(string text)
    {
        var (lines, controls) = Phone.Screen();
        var number = lines.Select(l => Regex.Match(l, @"^\[(\d+)\] (.*)")).First(m => m.Success && m.Groups[2].Value.Contains(text)).Groups[1].Value;
        return controls[int.Parse(number) - 1];
    }

    protected void Tap(string text) => Phone.Tap(Control(text));
    protected void Type(string label, string text) => Phone.Type((CustomEntry)Control(label + ":"), text);

    protected static string NewEmail() => Guid.NewGuid().ToString("N")[..10] + "@example.com";

    /// <summary>Registers with email from the intro page, as job 4 does, ending on the welcome page.</summary>
    protected void SignUp(string email, string name = "Ani")
    {
        Tap("SIGNUP DENGAN EMAIL");
        Type("Email", email);
        Type("Password", "rahasia");
        Tap("REGISTER");
        Type("Nama Lengkap", name);
        Type("Nomor HP", "0812");
        Tap("REGISTER");
    }

    /// <summary>A fresh start, a new account, and LEWATI to the news page.</summary>
    protected void StartOnHome()
    {
        Start();
        SignUp(NewEmail());
        Tap("LEWATI");
    }

    /// <summary>A fresh start and a new account with the 25 points of BOOTH-A, on the news page.</summary>
    protected void StartWithPoints()
    {
        Start();
        SignUp(NewEmail());
        Tap("SCAN QR CODE");
        ScanPoints();
        Tap("LANJUT");
    }

    protected const string PointsCode = "{\"Code\":\"BOOTH-A\",\"Name\":\"Booth A\",\"Point\":25}";
    protected void ScanPoints() => Phone.Scan(PointsCode);

    /// <summary>The camera reports text twice before the page's handler for the first has run.</summary>
    protected void ScanTwice(string text)
    {
        var scanner = Phone.Scanner;
        Phone.Input(() => { scanner.Scan(text); scanner.Scan(text); });
    }

    /// <summary>A server that answers every request with 400 and this body, and its address.</summary>
    protected static string Refusing(string body)
    {
        var builder = WebApplication.CreateBuilder(new[] { "--urls", "http://127.0.0.1:0" });
        builder.Logging.ClearProviders();
        var server = builder.Build();
        server.Run(context => { context.Response.StatusCode = 400; return context.Response.WriteAsync(body); });
        server.StartAsync().GetAwaiter().GetResult();
        return server.Urls.First().TrimEnd('/') + "/";
    }
}
