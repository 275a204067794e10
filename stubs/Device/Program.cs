// The console device (a stand-in for the phone): starts the API server replacement unless --api
// names one, launches the app, shows the page in front as text after each command, and takes a
// person's commands from standard input.
using Solrebex.Shared;
using Xamarin.Forms;

string Option(string name, string fallback)
{
    var i = Array.IndexOf(args, name);
    return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
}

var api = Option("--api", null) ?? await ApiServer.StartAsync("http://127.0.0.1:0");
var data = Option("--data", Path.Combine(Path.GetTempPath(), "solrebex-device"));
Console.WriteLine($"API server {api}, data folder {data}");
Console.WriteLine("commands: tap N, type N TEXT, scan TEXT, back, login EMAIL FIRST LAST, cancel, quit");

var phone = Phone.Start(data, api, Console.WriteLine);
var controls = Draw();

string line;
while (phone.IsRunning && (line = Console.ReadLine()) != null)
{
    var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    Console.WriteLine("> " + line.Trim());
    View Control(int number) => int.TryParse(words.ElementAtOrDefault(1), out var n) && n >= 1 && n <= controls.Count ? controls[n - 1] : null;
    var facebook = phone.FacebookScreen;
    switch (words[0])
    {
        case "quit":
            return;
        case "tap" when Control(1) is View view && view is not CustomEntry:
            phone.Tap(view);
            break;
        case "type" when Control(1) is CustomEntry entry:
            phone.Type(entry, words.ElementAtOrDefault(2) ?? "");
            break;
        case "scan" when words.Length > 1:
            if (!phone.Scan(line.Trim()[5..].Trim()))
                Console.WriteLine("(no camera is scanning)");
            break;
        case "back":
            phone.Back();
            break;
        case "login" when facebook != null && line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries) is { Length: 4 } w:
            phone.Input(() => facebook.LogIn(w[1], w[2], w[3]));
            break;
        case "cancel" when facebook != null:
            phone.Input(facebook.Cancel);
            break;
        default:
            Console.WriteLine("(unknown command or number: " + line.Trim() + ")");
            continue;
    }
    controls = Draw();
}
if (!phone.IsRunning)
    Console.WriteLine("(the app is closed)");

List<View> Draw()
{
    if (phone.FacebookScreen != null)
    {
        Console.WriteLine("== Facebook sign-in: login EMAIL FIRST LAST, or cancel");
        return new List<View>();
    }
    var (lines, views) = phone.Screen();
    lines.ForEach(Console.WriteLine);
    return views;
}
