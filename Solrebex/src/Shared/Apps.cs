/*
 * Holds app-wide static state (navigation, the page in front, the signed-in profile, the API base
 * address and layout sizes) and the account and redeem calls that post to the server.
 * ExternalLogin, Login and Register post through Helpers.PostWebRequest and report failures
 * through DisplayAlert on CurrentPage. On success they parse an OAuth response, keep its embedded
 * user as LoginUser and save the raw response under the AUTH path. Register chains into Login with
 * the same credentials, and ExternalLogin can hand off to vwRegister. Alerts only appear while a
 * page has set CurrentPage.
 */
using Solrebex.Views;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Solrebex.Shared
{
    #region Manage Pages
    public static class PAGES
    {
        public static string SURVEY = "Survey";
        public static string DEALSMENU = "Deals";   
        public static string SERVICEMENU = "Service";         
    }
    #endregion

    #region Pas Menu Enum
    /// <summary>
    /// Levels numbered 0 to 2 in declaration order.
    /// </summary>
    public enum PASMenu
    {
        Low = 0,
        Medium = 1,
        Highest = 2
    }

    /// <summary>
    /// Each name here matches a PASMenu name with a value 38 higher: Low 0 becomes 38, Medium 1
    /// becomes 39 and Highest 2 becomes 40.
    /// </summary>
    public enum PASTemp
    {
        Low = 38,
        Medium = 39,
        Highest = 40
    }
    #endregion

    #region PATH Manage
    public static class PATH
    {
        /// <summary>
        /// These are const, so their values are compiled into every caller.
        /// </summary>
        public const string DSE = "store.dse";
        public const string AUTH = "oauth.auth";
    }
    #endregion  

    public class Apps
    {        
        /// <summary>
        /// ExternalLogin pushes vwRegister onto this, so it must be set before that call.
        /// </summary>
        public static INavigation Navigation { get; internal set; }
        public static AspNetUserProfile LoginUser { get; set; }
        public static bool IsDebug = false;

        /// <summary>
        /// Static initializers run in textual order, so IsDebug is already false here. The address
        /// is chosen once at type initialization, and setting IsDebug later does not change it.
        /// </summary>
        public static string APIServer = (IsDebug) ? "http://192.168.0.145:84/" : "https://api.mobileapp.example/";

        public static double TOP_CONTENT_MARGIN = 115;
        /// <summary>
        /// Read once from DeviceProperty.OS when the type initializes: 40 on "ios", 20 elsewhere.
        /// TOP_MARGIN below works the same way with 50 and 35.
        /// </summary>
        public static double BOTTOM_MARGIN = DeviceProperty.OS == "ios" ? 40 : 20;
        public static double BUTTON_WIDTH = 150;
        public static double TOP_MARGIN = DeviceProperty.OS == "ios" ? 50 : 35;
        public static double BACK_BUTTON_WIDTH = 100;

        /// <summary>
        /// Pages assign this. DisplayAlert and ExternalLogin's busy indicator go through it, and
        /// clearing it ends the scanner pages' timers.
        /// </summary>
        public static BasePage CurrentPage { get; internal set; }

        /// <summary>
        /// Declared async void, so callers cannot await it or see its exceptions, and every failure
        /// inside ends in an alert. It tries a token login with a password derived from the social
        /// user id. A fixed mismatch message in error opens registration, another fixed message in
        /// error_description gets its own alert, and any other failure shows the server's
        /// description.
        /// </summary>
        public static async void ExternalLogin(AuthParam param)
        {
            try
            {                
                CurrentPage.BusyIndicator.IsBusy = true;                
                var username = param.UserName;
                // The password is the social UserId plus a fixed suffix, so one account yields the
                // same password each time. It is written back into param so vwRegister can prefill
                // it, and Register can then log in with it.
                var password = $"{param.UserId}YOUR_EXTERNAL_LOGIN_SECRET";

                param.Password = password;

                var uri = $"{Apps.APIServer}token";
                // The marker is appended after URL-encoding, so it ends up raw at the end of the
                // password value. Login uses the same markers, picking FACEBOOK or EMAIL.
                var cont = $"grant_type=password&username={WebUtility.UrlEncode(username)}&password={WebUtility.UrlEncode(password)}" + "~~FACEBOOK";
                

                var res = await Helpers.PostWebRequest(uri, cont, false, 10, false, true);
                CurrentPage.BusyIndicator.IsBusy = false;
                // A null response is treated as no connection.
                if (res == null)
                {
                    await DisplayAlert("Oops!", "Mohon periksa koneksi internet anda!", "OK");
                    return;
                }

                if (res.StatusCode != HttpStatusCode.OK)
                {
                    var _error = JsonConvert.DeserializeObject<HttpClientErrorResponse>(res.GetResult());

                    if (_error.error == "Username atau password tidak sesuai.")
                    {
                        // With no user name, registration is not offered and an alert is shown
                        // instead.
                        if (string.IsNullOrEmpty(param.UserName))
                        {
                            await DisplayAlert("Oops!", "Mohon maaf, pastikan anda mengizinkan aplikasi untuk mengakses email anda!", "OK");
                            return;
                        }

                        // The true flag makes vwRegister hide and skip validating email and
                        // password, keeping the values carried in param.
                        await Navigation.PushAsync(new vwRegister(param,true));
                    }
                    else if (_error.error_description == "Password tidak sesuai, Silahkan klik lupa password untuk mereset password anda.")
                    {
                        await DisplayAlert("Oops!", "Email pada akun Facebook ini telah didaftarkan sebelumnya, silahkan login melalui email dan reset password jika diperlukan.", "OK");
                    }
                    else
                        await DisplayAlert("Oops!", _error.error_description, "OK");

                    return;
                }

                var res_ = res.GetResult();
                if (!string.IsNullOrEmpty(res_))
                {
                    var oauth = JsonConvert.DeserializeObject<OAuthResponse>(res_);
                    // The raw response is saved before the user is parsed, so it is stored even if
                    // no profile results.
                    DependencyService.Get<Services.IFileOperations>().SaveStringToFile(Solrebex.PATH.AUTH, res_);
                    LoginUser = JsonConvert.DeserializeObject<AspNetUserProfile>(oauth.user);
                    // Navigation only happens when the embedded user parses to a non-null profile;
                    // otherwise the method ends silently.
                    if (LoginUser != null)
                    {
                        App.Instance.ClearNavigationThenGotoPage(new vwLogedIn());
                    }
                }
            }
            catch(Exception ex)
            {
                await DisplayAlert("Oops!", ex.Message, "OK");
            }            
        }

        /// <summary>
        /// Sends the prize id and the user's TotalPoint, and returns true only on HTTP 200. A 401
        /// clears navigation to vwLogin and returns false. Every other failure shows an alert and
        /// returns false.
        /// </summary>
        internal static async Task<bool> Redeem(Prize prize,BasePage _view)
        {
            try
            {
                var uri = $"{APIServer}api/mobile/redeemprize";

                var param = new RedeemPrize()
                {
                    IdPrize = prize.Id,
                    Points = LoginUser.TotalPoint
                };

                // The busy indicator belongs to the calling page, not to CurrentPage.
                _view.BusyIndicator.IsBusy = true;
                var res = await Helpers.PostWebRequest(uri, JsonConvert.SerializeObject(param),true,20,true,true);
                _view.BusyIndicator.IsBusy = false;
                if (res == null)
                {
                    await DisplayAlert("Oops!", "Mohon periksa koneksi internet anda!", "Ok");
                    return false;
                }

                if (res.StatusCode != HttpStatusCode.OK)
                {
                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        App.Instance.ClearNavigationThenGotoPage(new vwLogin());
                        return false;
                    }

                    var _error = JsonConvert.DeserializeObject<HttpClientErrorResponse>(res.GetResult());
                    await DisplayAlert("Oops!", _error.Message, "Ok");
                    return false;
                }

                return true;
            }
            catch(Exception ex)
            {
                await DisplayAlert("Oops!", ex.Message, "OK");
                return false;
            }
        }

        /// <summary>
        /// Posts param as JSON to the register endpoint. After a 200 the result is that of Login,
        /// called with the same user name and password and the EMAIL marker.
        /// </summary>
        public static async Task<bool> Register(AuthParam param)
        {
            try
            {
                var res = await Helpers.PostWebRequest($"{APIServer}api/account/register", JsonConvert.SerializeObject(param), true, 10, false, true);
                if (res == null)
                {
                    await DisplayAlert("Info!", "Mohon periksa koneksi internet anda!", "OK");
                    return false;
                }

                if (res.StatusCode != HttpStatusCode.OK)
                {
                    var err = JsonConvert.DeserializeObject<HttpClientErrorResponse>(res.GetResult());
                    await DisplayAlert("Info!", err.Message, "OK");
                    return false;
                }

                return await Login(param.UserName, param.Password,false);                
            }
            catch(Exception ex)
            {
                await DisplayAlert("Info!", ex.Message, "OK");
                return false;
            }
        }

        /// <summary>
        /// The external flag only picks the marker appended to the password field. Returns true
        /// only when the server answers 200 with a non-empty body. It sets LoginUser and saves the
        /// response on the way.
        /// </summary>
        public static async Task<bool> Login(string username, string password,bool external = false)
        {
            var uri = $"{Apps.APIServer}token";
            var cont = $"grant_type=password&username={WebUtility.UrlEncode(username)}&password={WebUtility.UrlEncode(password)}" +
                  (external ? "~~FACEBOOK" : "~~EMAIL");


            var res = await Helpers.PostWebRequest(uri, cont, false, 10, false, true);
            if (res == null)
            {
                await DisplayAlert("Oops!", "Mohon periksa koneksi internet anda!", "OK");
                return false;
            }

            if (res.StatusCode != HttpStatusCode.OK)
            {
                // A refusal whose body is empty or not JSON shows the status's reason.
                HttpClientErrorResponse _error = null;
                try { _error = JsonConvert.DeserializeObject<HttpClientErrorResponse>(res.GetResult()); } catch (JsonException) { }
                await DisplayAlert("Oops!", _error?.error_description ?? res.ReasonPhrase, "OK");
                return false;
            }

            var res_ = res.GetResult();
            if (!string.IsNullOrEmpty(res_))
            {
                var oauth = JsonConvert.DeserializeObject<OAuthResponse>(res_);
                // LoginUser is replaced before the response is saved, so the in-memory profile is
                // set even if saving throws.
                LoginUser = JsonConvert.DeserializeObject<AspNetUserProfile>(oauth.user);
                DependencyService.Get<Services.IFileOperations>().SaveStringToFile(Solrebex.PATH.AUTH, res_);
                return true;
            }
            // An OK reply with an empty body returns false without any alert.
            return false;
        }

        /// <summary>
        /// When no page is in front, nothing is shown and the task completes at once.
        /// </summary>
        public static async Task DisplayAlert(string title,string msg,string cancel)
        {
            if (CurrentPage != null)
                await CurrentPage.DisplayAlert(title, msg, cancel);            
        }
    }
}
