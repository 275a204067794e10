/*
 * Tests single rules and failure paths: entry validation, word limiting, relative dates, the web
 * helpers' status handling, gift redeeming, sign-in and scan refusals, popups and bad tokens.
 * Tests that touch pages run on a phone thread through OnPhone. The pure helper tests are plain
 * facts.
 */
using System.Net;
using Solrebex;
using Solrebex.Shared;
using Solrebex.Views;
using Xamarin.Forms;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : AppTest
{
    [Fact]
    public Task CustomEntryValidatesEmailPasswordAndTextAndTypingClearsTheError() => OnPhone(() =>
    {
        Start();
        var entry = new CustomEntry { Text = "ani.example.com" };
        Assert.False(entry.IsValid(EntryTypes.email));
        Assert.Equal("Mohon isi dengan email yang valid.", entry.lb_error.Text);
        entry.Text = "ani@example";
        Assert.False(entry.IsValid(EntryTypes.email));
        // "a.b@" passes while "ani@example" fails, and a valid email also hides the error label.
        entry.Text = "a.b@";
        Assert.True(entry.IsValid(EntryTypes.email));
        Assert.False(entry.lb_error.IsVisible);
        entry.Text = "";
        // The same empty text gets a different message for each entry type.
        Assert.False(entry.IsValid(EntryTypes.password));
        Assert.Equal("Password harus diisi.", entry.lb_error.Text);
        Assert.False(entry.IsValid(EntryTypes.text));
        Assert.Equal("Data tidak boleh kosong", entry.lb_error.Text);
        entry.Text = "x";
        // Setting Text alone hides the error, without another call to IsValid.
        Assert.False(entry.lb_error.IsVisible);
        Assert.True(entry.IsValid(EntryTypes.text));
    });

    [Fact]
    public void LimitKeepsTheFirstWords()
    {
        // With 25 numbers, the first 20 are kept and " ..." is added; a two-word text comes back
        // unchanged.
        Assert.Equal(string.Join(" ", Enumerable.Range(1, 20)) + " ...", string.Join(" ", Enumerable.Range(1, 25)).Limit());
        Assert.Equal("satu dua", "satu dua".Limit());
        // The double space counts as an empty word, so with a limit of 2 "a" and "" are kept,
        // which gives "a " followed by " ...".
        Assert.Equal("a  ...", "a  b".Limit(2));
    }

    [Fact]
    public void RelativeDatesOverTheirRangesInThePastAndFuture()
    {
        var now = DateTime.UtcNow;
        Assert.Equal("kurang dari semenit yang lalu", now.AddSeconds(-10).ToRelativeDateString());
        Assert.Equal("sekitar semenit yang lalu", now.AddSeconds(-70).ToRelativeDateString());
        Assert.Equal("10 menit yang lalu", now.AddMinutes(-10).ToRelativeDateString());
        Assert.Equal("sekitar satu jam yang lalu", now.AddMinutes(-60).ToRelativeDateString());
        Assert.Equal("sekitar 2 jam yang lalu", now.AddMinutes(-100).ToRelativeDateString());
        Assert.Equal("sehari yang lalu", now.AddHours(-30).ToRelativeDateString());
        // The extra minute keeps the date more than three days away while the test runs, since the
        // clock moves on after now was read.
        Assert.Equal("3 hari dari sekarang", now.AddDays(3).AddMinutes(1).ToRelativeDateString());
        Assert.Equal("sekitar sebulan yang lalu", now.AddDays(-40).ToRelativeDateString());
        Assert.Equal("2 bulan yang lalu", now.AddDays(-65).ToRelativeDateString());
        Assert.Equal("sekitar setahun dari sekarang", now.AddDays(400).ToRelativeDateString());
        Assert.Equal("2 tahun yang lalu", now.AddDays(-800).ToRelativeDateString());
    }

    [Fact]
    public Task HelpersHandBackOnly200And400AndA401EmptiesTheToken() => OnPhone(() =>
    {
        Start();
        // This blocks the phone thread until the request finishes on a pool thread.
        T Call<T>(Func<Task<T>> request) => Task.Run(request).Result;
        var user = $"{{\"UserName\":\"{NewEmail()}\",\"Password\":\"pw\"}}";
        Assert.Equal(HttpStatusCode.OK, Call(() => Helpers.PostWebRequest(Api + "api/account/register", user, true)).StatusCode);
        // Registering the same user a second time gives 400, and the body holds the refusal
        // message.
        var taken = Call(() => Helpers.PostWebRequest(Api + "api/account/register", user, true));
        Assert.Equal(HttpStatusCode.BadRequest, taken.StatusCode);
        Assert.Contains("telah terdaftar", taken.GetResult());
        // A 404 gives null, because only 200 and 400 responses are handed back.
        Assert.Null(Call(() => Helpers.GetWebRequest(Api + "no/such/page")));

        Directory.CreateDirectory(Path.GetDirectoryName(AuthFile));
        File.WriteAllText(AuthFile, "{\"access_token\":\"refused\"}");
        Assert.Null(Call(() => Helpers.GetWebRequest(Api + "api/mobile/profile", requireAuth: true)));
        // When the server answers 401 to the stored token, the auth file is emptied.
        Assert.Equal("", File.ReadAllText(AuthFile));

        // Without a token nothing is sent: this address would answer nothing at all.
        Assert.Equal(HttpStatusCode.Unauthorized, Call(() => Helpers.GetWebRequest("http://127.0.0.1:9/", requireAuth: true)).StatusCode);
        // The POST helper answers 401 without a token in the same way as the GET helper above.
        Assert.Equal(HttpStatusCode.Unauthorized, Call(() => Helpers.PostWebRequest("http://127.0.0.1:9/", "{}", true, requireAuth: true)).StatusCode);
    });

    [Fact]
    public Task GiftItemRefusesGreyedAndTooExpensiveGiftsAndPointsNeverShowBelowZero() => OnPhone(() =>
    {
        StartOnHome();
        Tap("icon Gift");
        Phone.Events.Clear();
        Tap("(REDEEM, grey)");
        // Tapping a grey REDEEM button raises no alert and opens no address.
        Assert.Empty(Phone.Events);
        // The new account has 0 points, so the first REDEEM that is not grey is refused with an
        // alert.
        Tap("REDEEM");
        Assert.Equal("[alert] Oops! Mohon maaf, poin anda tidak mencukupi untuk meredeem item yang anda pilih! [OK]", LastEvent);
        Assert.Equal("vwGift", PageName);

        var page = (vwGift)Phone.Page;
        var greyed = new GiftItem(new Solrebex.Shared.Prize { Name = "Payung", Stock = 5, Points = 0, IsActive = true, IsEnabled = true }, page);
        Phone.Input(() => page.sl.Children.Add(greyed));
        // This gift is built directly with 0 points and added to the page's list, and tapping its
        // button leaves the gift page in front.
        Phone.Tap(greyed.Descendants().OfType<CustomButton>().Single());
        Assert.Equal("vwGift", PageName);

        Apps.LoginUser.TotalPoint = 10;
        Apps.LoginUser.RedeemPoint = 30;
        page.UpdatePoinInfo();
        // With 10 points collected and 30 used, 10 - 30 = -20 is shown as "0", while the used
        // points still show 30.
        Assert.Equal(("0", "Poin terpakai : 30"), (page.lb_totalPoint.Text, page.lb_redeemedPoint.Text));
    });

    [Fact]
    public Task SignInAndRegisterRefusals() => OnPhone(() =>
    {
        var email = NewEmail();
        Start();
        SignUp(email);
        Start();
        Tap("SIGNUP DENGAN EMAIL");
        Type("Email", "ani.example.com");
        // Checks run in order: the email format first, then the empty password, then the server's
        // answer for a wrong password.
        Tap("LOGIN");
        Assert.True(Shows("! Mohon isi dengan email yang valid."));
        Type("Email", email);
        Tap("LOGIN");
        Assert.True(Shows("! Password harus diisi."));
        Type("Password", "salah");
        Tap("LOGIN");
        Assert.Equal("[alert] Oops! Password tidak sesuai, Silahkan klik lupa password untuk mereset password anda. [OK]", LastEvent);
        // A 400 with an empty body gives the "Bad Request" alert and keeps the user on vwLogin.
        Apps.APIServer = Refusing("");
        Tap("LOGIN");
        Assert.Equal("[alert] Oops! Bad Request [OK]", LastEvent);
        Apps.APIServer = Api;
        Assert.Equal("vwLogin", PageName);

        Tap("REGISTER");
        Type("Nama Lengkap", "Ani");
        Type("Nomor HP", "0812");
        // Registering an address that already has an account gives the Info alert and stays on
        // vwRegister.
        Tap("REGISTER");
        Assert.Equal($"[alert] Info! Email {email} telah terdaftar. [OK]", LastEvent);
        Assert.Equal("vwRegister", PageName);

        Start();
        Tap("LANJUT DENGAN FACEBOOK");
        // A Facebook sign-in whose email is already registered with a password account is refused
        // and returns to vwIntro.
        Phone.Input(() => Phone.FacebookScreen.LogIn(email, "Ani", "X"));
        Assert.StartsWith("[alert] Oops! Email pada akun Facebook ini telah didaftarkan sebelumnya", LastEvent);
        Assert.Equal("vwIntro", PageName);
    });

    [Fact]
    public Task APopupShowsOnThePageUntilClosed() => OnPhone(() =>
    {
        Start();
        var page = (BasePage)Phone.Page;
        Phone.Input(() => page.ShowPopup(new Label { Text = "Popup" }));
        Assert.True(Shows("Popup"));
        // ClosePopup removes what ShowPopup added, so its text leaves the screen.
        Phone.Input(page.ClosePopup);
        Assert.False(Shows("Popup"));
    });

    [Fact]
    public Task ScanRefusals() => OnPhone(() =>
    {
        Start();
        SignUp(NewEmail());
        Tap("SCAN QR CODE");
        Phone.Scan("{\"Code\":\"BOOTH-Z\"}");
        // An unknown booth code gives an alert and goes back to the welcome page.
        Assert.Equal("[alert] Oops! QR Code tidak dikenal. [Ok]", LastEvent);
        Assert.Equal("vwLogedIn", PageName);
        Tap("SCAN QR CODE");
        ScanPoints();
        Tap("LANJUT");
        Tap("icon QrCode");
        ScanPoints();
        Assert.Equal("[alert] Oops! QR Code ini telah anda scan sebelumnya. [Ok]", LastEvent);
        // Scanning the same booth code again leaves the total at 25.
        Assert.Equal("25", Lines[2]);

        Tap("icon Gift");
        Tap("REDEEM");
        Phone.Scan("STAFF-99");
        Assert.Equal("[alert] Oops! QR Code staf tidak valid. [OK]", LastEvent);
        Assert.Equal("vwHome", PageName);
        // An invalid staff code ends on the home page with no points used.
        Assert.True(Shows("Poin terpakai : 0"));

        Tap("icon QrCode");
        Phone.Scan("bukan kode poin");
        // Contains is used because more events follow this alert on the way to the welcome page.
        Assert.Contains("[alert] Oops! Pastikan anda menscan QR Code yang benar! [Ok]", Phone.Events);
        Assert.Equal("vwLogedIn", PageName); // through vwIntro, which signs in again with the saved token
    });

    [Fact]
    public Task ARefusedOrMissingTokenSendsGiftsToLoginAndHomeToIntro() => OnPhone(() =>
    {
        StartOnHome();
        File.WriteAllText(AuthFile, "");
        Tap("icon Gift");
        // An empty auth file sends the gift tab to the login page.
        Assert.Equal("vwLogin", PageName);

        StartOnHome();
        File.WriteAllText(AuthFile, "{\"access_token\":\"refused\"}");
        Tap("icon Gift");
        Assert.Equal("[alert] Oops! Mohon periksa koneksi internet anda! [OK]", LastEvent);
        Tap("icon Home");
        // With a refused token the gift tab shows the connection alert, and the Home icon then
        // leads to vwIntro.
        Assert.Equal("vwIntro", PageName);
    });
}
