// Stand-in for the Xamarin Facebook Android SDK (a sign-in service), with only what FBManagerAndroid
// calls. As on a phone, LogInWithReadPermissions opens the sign-in screen (FacebookActivity, drawn
// by the device) for a result; the account a person enters there, or a cancel, comes back through
// the activity's result to the callback manager. Each email gets a stable id, and the me-request
// answers that account's fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Org.Json;

namespace Xamarin.Facebook
{
    public static class FacebookSdk
    {
        // Nothing to set up: the sign-in screen and the accounts live on this device.
        public static void SdkInitialize(Context context) { }
    }

    public interface IFacebookCallback
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    public class FacebookException : Exception
    {
        public FacebookException(string message) : base(message) { }
    }

    public class FacebookAuthorizationException : FacebookException
    {
        public FacebookAuthorizationException(string message) : base(message) { }
    }

    public class AccessToken : Java.Lang.Object
    {
        internal AccessToken(string userId)
        {
            UserId = userId;
            // Here the token is random hex made on the device, not a token issued by Facebook's
            // servers.
            Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string Token { get; }
        public string UserId { get; }
    }

    /// <summary>
    /// The SDK's Profile carries the person's id and name; this one has no members.
    /// </summary>
    public class Profile : Java.Lang.Object { }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();
    }

    class CallbackManager : ICallbackManager
    {
        internal readonly Dictionary<int, Action<Result, Intent>> Callbacks = new Dictionary<int, Action<Result, Intent>>();

        public bool OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (!Callbacks.TryGetValue(requestCode, out var callback))
                return false;
            callback((Result)resultCode, data);
            return true;
        }
    }

    /// <summary>The sign-in screen: the device shows it and hands it what the person does.</summary>
    public class FacebookActivity : Activity
    {
        public void LogIn(string email, string firstName, string lastName)
        {
            SetResult(Result.Ok, new Intent(null).PutExtra("email", email)
                .PutExtra("first_name", firstName).PutExtra("last_name", lastName));
            Finish();
        }

        public void Cancel()
        {
            SetResult(Result.Canceled, new Intent(null));
            Finish();
        }
    }

    public class GraphResponse : Java.Lang.Object { }

    public class GraphRequest : Java.Lang.Object
    {
        public interface IGraphJSONObjectCallback
        {
            void OnCompleted(JSONObject obj, GraphResponse response);
        }

        // The accounts signed in on this device, by id.
        internal static readonly Dictionary<string, JsonObject> Accounts = new Dictionary<string, JsonObject>();

        readonly AccessToken token;
        readonly IGraphJSONObjectCallback callback;

        GraphRequest(AccessToken token, IGraphJSONObjectCallback callback)
        {
            this.token = token;
            this.callback = callback;
        }

        public Bundle Parameters { get; set; }

        public static GraphRequest NewMeRequest(AccessToken token, IGraphJSONObjectCallback callback) =>
            new GraphRequest(token, callback);

        /// <summary>Answers later on the main thread with the fields asked for.</summary>
        public void ExecuteAsync()
        {
            var looper = Looper.MainLooper;
            // With no fields parameter only the id comes back here, while the Graph API's /me also
            // returns the name.
            var fields = (Parameters?.GetString("fields") ?? "id").Split(',').Select(f => f.Trim());
            Task.Run(() =>
            {
                var account = Accounts[token.UserId];
                var me = new JsonObject();
                foreach (var field in fields.Where(account.ContainsKey))
                    me[field] = account[field].GetValue<string>();
                var json = new JSONObject(me);
                looper.Post(() => callback.OnCompleted(json, new GraphResponse()));
            });
        }
    }
}

namespace Xamarin.Facebook.AppEvents
{
    public static class AppEventsLogger
    {
        // No analytics on this device.
        public static void ActivateApp(Context context) { }
    }
}

namespace Xamarin.Facebook.Login
{
    public class LoginResult : Java.Lang.Object
    {
        internal LoginResult(AccessToken token) { AccessToken = token; }
        public AccessToken AccessToken { get; }
    }

    public class LoginManager
    {
        const int LoginRequestCode = 64206;

        public static LoginManager Instance { get; } = new LoginManager();

        /// <summary>
        /// The permissions list is ignored; the SDK asks the person to grant each one.
        /// </summary>
        public void LogInWithReadPermissions(Activity activity, IList<string> permissions) =>
            activity.StartActivityForResult(new Intent(activity, typeof(FacebookActivity)), LoginRequestCode);

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) =>
            ((CallbackManager)callbackManager).Callbacks[LoginRequestCode] = (result, data) =>
            {
                // This stub never calls OnError, which the SDK uses for failed sign-ins.
                if (result != Result.Ok)
                {
                    callback.OnCancel();
                    return;
                }
                var email = data.GetStringExtra("email");
                // Ids here come from the lowercased email, so one address always gets the same id;
                // Facebook assigns real ids.
                var id = (BitConverter.ToUInt64(SHA256.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant()))) % 1000000000000000UL).ToString();
                GraphRequest.Accounts[id] = new JsonObject
                {
                    ["id"] = id, ["email"] = email,
                    ["first_name"] = data.GetStringExtra("first_name"), ["last_name"] = data.GetStringExtra("last_name")
                };
                AccessToken.CurrentAccessToken = new AccessToken(id);
                callback.OnSuccess(new LoginResult(AccessToken.CurrentAccessToken));
            };

        public void LogOut() => AccessToken.CurrentAccessToken = null;
    }
}
