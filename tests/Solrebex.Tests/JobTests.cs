/*
 * Each test runs on a thread of its own through OnPhone and drives the app as a person would, by
 * tapping and typing on the labels the screen shows. It then checks the page class in front, the
 * screen lines, the alerts and browser addresses recorded in Phone.Events, the auth file and
 * Apps.LoginUser. All tests share one server and one data folder, so each signs up with a new
 * address from NewEmail. A test that points Apps.APIServer elsewhere sets it back to Api before
 * going on, because later steps and later tests read the same static.
 */
using Android.Content;
using Solrebex.Droid;
using Solrebex.Shared;
using Xamarin.Facebook;
using Xamarin.Forms;

/// <summary>One test for each job of the app, started from its launcher activity.</summary>
public class JobTests : AppTest
{
    [Fact]
    public Task Job01_StartShowsTheIntroPage() => OnPhone(() =>
    {
        Start();
        Assert.Equal("vwIntro", PageName);
        // Skip(1) drops the "== " header line that Screen always puts first, and the numbers
        // follow the order in which Read walks the page.
        Assert.Equal(new[] { "[1] (LANJUT DENGAN FACEBOOK)", "atau", "[2] (SIGNUP DENGAN EMAIL)" }, Lines.Skip(1));
        Assert.Equal((359, 639), (DeviceProperty.ScrW, DeviceProperty.ScrH));
    });

    [Fact]
    public Task Job02_ASavedTokenSignsInAgainAtStart() => OnPhone(() =>
    {
        Start();
        SignUp(NewEmail(), "Citra");
        // A start that is not fresh clears neither the saved token nor Apps.LoginUser, so the app
        // comes up already signed in.
        Start(fresh: false);
        Assert.Equal("vwLogedIn", PageName);
        Assert.True(Shows("Citra"));
    });

    [Fact]
    public Task Job03_SignInWithEmail() => OnPhone(() =>
    {
        var email = NewEmail();
        Start();
        SignUp(email, "Dewi");
        // A fresh start deletes the auth file and clears the signed-in user, so this sign-in has
        // to go through the server.
        Start();
        Tap("SIGNUP DENGAN EMAIL");
        Type("Email", email);
        Type("Password", "rahasia");
        Tap("LOGIN");
        Assert.Equal("vwLogedIn", PageName);
        Assert.True(Shows("Dewi"));
        Assert.Contains("access_token", File.ReadAllText(AuthFile));
    });

    [Fact]
    public Task Job04_RegisterWithEmail() => OnPhone(() =>
    {
        Start();
        SignUp(NewEmail(), "Eka");
        Assert.Equal("vwLogedIn", PageName);
        Assert.Equal("Eka", Apps.LoginUser.FirstName);
        Assert.Equal("0812", Apps.LoginUser.Contact);
    });

    [Fact]
    public Task Job05_ContinueWithFacebook() => OnPhone(() =>
    {
        var email = NewEmail();
        Start();
        // Another activity's result before any sign-in, and a profile request that fails (no user).
        Phone.Input(() => MainActivity.Instance.StartActivityForResult(new Intent(MainActivity.Instance, typeof(FacebookActivity)), 1));
        Phone.Input(Phone.FacebookScreen.Cancel);
        // The graph callback gets a null object and an empty response, and the test expects the
        // connection alert while the app stays on vwIntro.
        Phone.Input(() => new GraphCallback().OnCompleted(null, new GraphResponse()));
        Assert.Equal("[alert] Oops! Pastikan anda terhubung dengan internet. Silahkan coba lagi! [OK]", LastEvent);
        Assert.Equal("vwIntro", PageName);
        Tap("LANJUT DENGAN FACEBOOK");
        // The first Facebook sign-in with a new address leads to the register page without Email
        // or Password fields; the second, after registering, goes straight to the welcome page.
        Phone.Input(() => Phone.FacebookScreen.LogIn(email, "Fajar", "Nugroho"));
        Assert.Equal("vwRegister", PageName);
        Assert.False(Shows("Email:") || Shows("Password:"));
        Type("Nomor HP", "0813");
        Tap("REGISTER");
        Assert.Equal("vwLogedIn", PageName);
        Assert.True(Shows("Fajar Nugroho"));

        Start();
        Tap("LANJUT DENGAN FACEBOOK");
        Phone.Input(() => Phone.FacebookScreen.LogIn(email, "Fajar", "Nugroho"));
        Assert.Equal("vwLogedIn", PageName);

        Start();
        Tap("LANJUT DENGAN FACEBOOK");
        Phone.Input(() => Phone.FacebookScreen.Cancel());
        Assert.Equal("vwIntro", PageName);
    });

    [Fact]
    public Task Job06_ForgotAndResetPasswordOpenTheServersPage() => OnPhone(() =>
    {
        Start();
        Tap("SIGNUP DENGAN EMAIL");
        Tap("LUPA PASSWORD?");
        Assert.Equal("[browser] " + Api + "forgotpassword", LastEvent);
        StartOnHome();
        Tap("icon Profile");
        // Clearing the events keeps the check below from passing on the forgotpassword address
        // recorded by the first step.
        Phone.Events.Clear();
        Tap("RESET PASSWORD");
        Assert.Equal("[browser] " + Api + "forgotpassword", LastEvent);
    });

    [Fact]
    public Task Job07_WelcomeAndInstructions() => OnPhone(() =>
    {
        Start();
        SignUp(NewEmail());
        Tap("PETUNJUK PENGGUNAAN");
        Assert.Equal("vwInstruction", PageName);
        Tap("KEMBALI");
        Assert.Equal("vwLogedIn", PageName);
        Tap("PETUNJUK PENGGUNAAN");
        Tap("SCAN QRCODE");
        Assert.Equal("vwScanning", PageName);
        // Restarting without a fresh start returns to the welcome page, so each of its buttons is
        // tried from the same place.
        Start(fresh: false);
        Tap("SCAN QR CODE");
        // Scanner is not null only while some ZXingScannerView on the page is scanning.
        Assert.NotNull(Phone.Scanner);
        Start(fresh: false);
        Tap("LEWATI");
        Assert.Equal("vwHome", PageName);
    });

    [Fact]
    public Task Job08_ReadTheNews() => OnPhone(() =>
    {
        StartOnHome();
        // News cards are tappable views that Describe writes as "card: " followed by their visible
        // label texts joined with " | ".
        var cards = Lines.Where(l => l.Contains("] card: ")).ToList();
        Assert.Equal(2, cards.Count);
        Assert.Contains("Selmedor hadir di pameran otomotif | ", cards[0]);
        Assert.Contains("hari yang lalu", cards[0]);
        // The news text ends in " ...", the marker Limit adds once it has cut a text down to its
        // first words.
        Assert.EndsWith("dengan memindai ...", cards[0]);
        Tap("Selmedor hadir");
        Assert.Equal("vwNewsDetail", PageName);
        Assert.True(Shows("Poin dapat ditukar dengan merchandise menarik."));
        Tap("KEMBALI");
        Assert.Equal("vwHome", PageName);
    });

    [Fact]
    public Task Job09_CollectPointsWithAQrCode() => OnPhone(() =>
    {
        Start();
        SignUp(NewEmail());
        Tap("SCAN QR CODE");
        Tap("icon Bulb");
        Assert.True(Phone.Scanner.IsTorchOn);
        // Both reports arrive in one looper message, and the test expects a single result page
        // with no alert, so the second report must neither count the code again nor raise an
        // alert.
        ScanTwice(PointsCode);
        Assert.Equal("vwQRCodeInfo", PageName);
        Assert.DoesNotContain(Phone.Events, e => e.StartsWith("[alert]"));
        Assert.True(Shows("POIN TERKUMPUL : 25"));
        Tap("LANJUT");
        Assert.Equal("vwHome", PageName);
        // Lines[0] is the page header, and the point total is expected on the third line.
        Assert.Equal("25", Lines[2]);
        Tap("icon QrCode");
        Tap("KEMBALI");
        Assert.Equal("vwHome", PageName);
    });

    [Fact]
    public Task Job10_SeeTheGiftsAndOnesPoints() => OnPhone(() =>
    {
        StartWithPoints();
        Tap("icon Gift");
        Assert.Equal("vwGift", PageName);
        Assert.Equal(new[] { "Sisa Poin", "25", "Poin terpakai : 0" }, Lines.Skip(1).Take(3));
        Assert.True(Shows("Topi Selmedor") && Shows("20 poin") && Shows("Stok tersedia"));
        Assert.Equal(3, Lines.Count(l => l.Contains("(REDEEM")));
        // Exactly one of the three REDEEM buttons has the grey background that Read marks as ",
        // grey".
        Assert.Single(Lines, l => l.Contains("(REDEEM, grey)"));
    });

    [Fact]
    public Task Job11_RedeemAGift() => OnPhone(() =>
    {
        StartWithPoints();
        Tap("icon Gift");
        Tap("REDEEM");
        Assert.Equal("vwScanningRedeem", PageName);
        // Nothing answers on port 9 here, so the request fails and the alert below is expected.
        Apps.APIServer = "http://127.0.0.1:9/"; // no connection: the user stays and scans again
        Phone.Scan("STAFF-01");
        Assert.Equal("[alert] Oops! Mohon periksa koneksi internet anda! [OK]", LastEvent);
        Apps.APIServer = Api;
        Tap("icon Bulb");
        Assert.True(Phone.Scanner.IsTorchOn);
        ScanTwice("STAFF-01");
        Assert.Equal("vwRedeemSuccess", PageName);
        Assert.True(Shows("Sukses meredeem Topi Selmedor!"));
        Tap("SELESAI");
        Assert.Equal("vwHome", PageName);
        Assert.True(Shows("Poin terpakai : 20"));
        Tap("icon Gift");
        Assert.True(Shows("Telah diredeem pada"));
        // Topi Selmedor costs 20 points, so 25 collected less 20 used leaves 5 as the remaining
        // points.
        Assert.Equal("5", Lines[2]);
    });

    [Fact]
    public Task Job12_VisitTheFacebookPage() => OnPhone(() =>
    {
        StartOnHome();
        Tap("icon FaceBook");
        Assert.Equal("vwFb", PageName);
        Tap("KUNJUNGI");
        Assert.Equal("[browser] https://www.facebook.com/examplebrandpage/", LastEvent);
    });

    [Fact]
    public Task Job13_EditTheProfile() => OnPhone(() =>
    {
        StartOnHome();
        Tap("icon Profile");
        Type("Nama Lengkap", "Gita");
        Type("Nomor HP", "0899");
        Type("Perusahaan (Opsional)", "PT Maju");
        // An empty body and an HTML body, each sent with status 400, must both give the same alert
        // and leave the profile page in front.
        foreach (var body in new[] { "", "<html>Bad Request</html>" })
        {
            Apps.APIServer = Refusing(body);
            Tap("SIMPAN PERUBAHAN");
            Assert.Equal("[alert] Oops! Bad Request [OK]", LastEvent);
            Assert.Equal("vwProfile", PageName);
        }
        Apps.APIServer = Api;
        Tap("SIMPAN PERUBAHAN");
        Assert.Equal("[alert] Sukses! Data telah disimpan [OK]", LastEvent);
        Assert.Equal("vwHome", PageName);
        // The edited values must still show after a restart that keeps the signed-in state.
        Start(fresh: false);
        Tap("LEWATI");
        Tap("icon Profile");
        Assert.True(Shows("Nama Lengkap: Gita") && Shows("Nomor HP: 0899") && Shows("Perusahaan (Opsional): PT Maju"));
    });

    [Fact]
    public Task Job14_LogOut() => OnPhone(() =>
    {
        StartOnHome();
        Tap("icon Profile");
        Tap("LOGOUT");
        Assert.Equal("vwIntro", PageName);
        Assert.Null(Apps.LoginUser);
        // After logging out, even a start that keeps the data folder stays on the intro page.
        Start(fresh: false);
        Assert.Equal("vwIntro", PageName);
    });

    [Fact]
    public Task Job15_MoveBetweenPagesWithTheBottomBar() => OnPhone(() =>
    {
        StartOnHome();
        foreach (var (icon, page) in new[] { ("FaceBook", "vwFb"), ("Gift", "vwGift"), ("Profile", "vwProfile"), ("Home", "vwHome"), ("QrCode", "vwScanning") })
        {
            Tap("icon " + icon);
            Assert.Equal(page, PageName);
            // The red colour marks the icon of the page in front; it is not checked on vwScanning.
            if (page != "vwScanning")
                Assert.True(Shows("icon " + icon + " (red)"));
        }
        Tap("KEMBALI");
        Tap("icon Gift");
        var gift = Phone.Page;
        Tap("icon Gift");
        // Tapping the Gift icon while the gift page is already in front keeps the same page
        // object.
        Assert.Same(gift, Phone.Page);
    });
}
