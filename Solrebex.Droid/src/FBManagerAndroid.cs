/*
 * Connects the Facebook Android SDK login to the shared app. The constructor initialises the SDK
 * and publishes itself through the static Instance, which MainActivity and GraphCallback both use,
 * so it must run before either of them. Authorize starts the login, and the host activity passes
 * results back through SetActivityResult. OnSuccess stores the SDK's current token and sends a
 * Graph "me" request. GraphCallback turns the answer into an AuthParam for Apps.ExternalLogin, and
 * errors show an alert.
 */
using Android.Content;
using Android.Content.PM;
using Android.Util;
using Java.Security;
using Xamarin.Facebook;
using System;
using Xamarin.Facebook.Login;
using System.Collections.Generic;
using Xamarin.Facebook.AppEvents;
using Android.App;
using Org.Json;
using Android.OS;
using Solrebex.Shared;

public class FBManagerAndroid : Java.Lang.Object, IFacebookCallback, Solrebex.Services.IFacebookCommand
{
	Activity _activity;
    Context _context;

    /// <summary>
    /// Every construction overwrites this, so callers always reach the most recently created
    /// manager.
    /// </summary>
    public static FBManagerAndroid Instance { get; set; }

    /// <summary>
    /// IsLoggedIn reads only this property, which OnSuccess sets; nothing in this class resets it.
    /// </summary>
    public AccessToken AccessToken { get; set; }
    public Profile Profile { get; set; }

    ICallbackManager mCallBackManager;

    public FBManagerAndroid(Context context)
    {
        FBManagerAndroid.Instance = this;

        try
        {
            var info = context.PackageManager.GetPackageInfo("isuzuapp.selmedor.com", PackageInfoFlags.Signatures);
            foreach (var signature in info.Signatures)
            {
                var md = MessageDigest.GetInstance("SHA");
                md.Update(signature.ToByteArray());
                var keyhash = Base64.EncodeToString(md.Digest(), Base64Flags.Default);
            }
        }
        catch (Exception)
        {
        }

        // The SDK is initialised before ActivateApp logs the activation event with the same
        // context.
        FacebookSdk.SdkInitialize(context);
        AppEventsLogger.ActivateApp(context);

        // This is null when the context is not an Activity, and Authorize passes it to the login
        // call.
        _activity = context as Activity;
        this._context = context;
    }

    public bool IsLoggedIn()
    {
        if (AccessToken != null)
            return true;

        return false;
    }

	/// <summary>
	/// Starts the login flow and registers this object for its result. SetActivityResult passes
	/// results on only to the callback manager created here; before it, they are ignored.
	/// </summary>
	public void Authorize()
	{
		LoginManager.Instance.LogInWithReadPermissions(_activity, new List<string>{ "public_profile", "email", "user_about_me" });

		mCallBackManager = CallbackManagerFactory.Create();
        LoginManager.Instance.RegisterCallback(mCallBackManager, this);
	}

    public void SetActivityResult(int requestCode, int resultCode, Intent data)
    {
        // Results without an Intent, or before Authorize created the callback manager, are
        // ignored.
        if (data != null && mCallBackManager != null)
            mCallBackManager.OnActivityResult(requestCode, resultCode, data);
    }

    #region IFacebookCallback implementation
    public void OnCancel()
    {
    }

    public async void OnError(FacebookException error)
    {
        try
        {
            // Only authorization failures with a live SDK token trigger a logout; every error then
            // shows the same alert.
            if (error is FacebookAuthorizationException)
            {
                if (AccessToken.CurrentAccessToken != null)
                    LoginManager.Instance.LogOut();
            }

            await Apps.DisplayAlert("Oops!", "Pastikan anda terhubung dengan internet. Silahkan coba lagi!", "OK");
        }
        catch (Exception ex)
        {
            await Apps.DisplayAlert("Oops!", "Pastikan anda terhubung dengan internet. Silahkan coba lagi!", "OK");
            Console.WriteLine(ex.Message);
        }
    }

    public void OnSuccess(Java.Lang.Object result)
    {
        try
        {
            // Results other than LoginResult are ignored.
            if (result is LoginResult)
            {
                // The token is read from the SDK's current token, not from the result object.
                AccessToken = AccessToken.CurrentAccessToken;

                var request = GraphRequest.NewMeRequest(AccessToken, new GraphCallback());

                Bundle parameters = new Bundle();
                // These field names must match the keys GraphCallback reads with OptString.
                parameters.PutString("fields", "id, first_name, last_name, email");

                request.Parameters = parameters;
                // The request runs in the background, so the profile arrives later in
                // GraphCallback.OnCompleted.
                request.ExecuteAsync();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }
    #endregion
}

/// <summary>
/// Receives the profile and passes it, together with the current token, to the shared external
/// login. A failed request brings no profile and shows the same alert as a failed sign-in.
/// </summary>
public class GraphCallback : Java.Lang.Object, GraphRequest.IGraphJSONObjectCallback
{
    /// <summary>
    /// Holds the most recently built login parameters; each completed request replaces it.
    /// </summary>
    public static AuthParam auth { get; set; }

    public void OnCompleted(JSONObject user, GraphResponse response)
    {
        if (user == null)
        {
            Apps.DisplayAlert("Oops!", "Pastikan anda terhubung dengan internet. Silahkan coba lagi!", "OK");
            return;
        }

        // The id fills both UserId and SocialId, and FirstName joins the two name parts with a
        // space, so "X" and "Y" give "X Y". Token comes from FBManagerAndroid.Instance, which
        // OnSuccess filled before it sent the request.
        auth = new AuthParam
        {
            UserName = user.OptString("email"),
            FirstName = user.OptString("first_name") + " " + user.OptString("last_name"),
            UserId = user.OptString("id"),
            SocialId = user.OptString("id"),
            Token = FBManagerAndroid.Instance.AccessToken.Token,
            Source = "Facebook"
        };

        Apps.ExternalLogin(auth);
    }
}
