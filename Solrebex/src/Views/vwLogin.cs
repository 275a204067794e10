/*
 * Email and password form. REGISTER hands the typed values to vwRegister without checking them.
 * LOGIN validates both fields, calls Apps.Login and, on success, resets navigation to the welcome
 * page. A forgot-password link opens the server's page in the browser.
 */
using System;
using Solrebex.Shared;
using Xamarin.Forms;

namespace Solrebex.Views
{
    public class vwLogin : BasePage
    {
        public CustomEntry e_email { get; private set; }
        public CustomEntry e_password { get; private set; }

        public vwLogin() : base(true, true)
        {
            StackLayout sl = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Center
            };

            sl.Children.Add(e_email = new CustomEntry() { Label = "Email" });
            sl.Children.Add(e_password = new CustomEntry() { Label = "Password" });


            sl.Children.Add(new CustomButton("")
            {
                Text = "REGISTER",
                Command = new Command(async () =>
                {
                    // Passes the raw field values, which may be empty, so that vwRegister starts
                    // prefilled.
                    var param = new AuthParam()
                    {
                        UserName = e_email.Text,
                        Password = e_password.Text,

                    };
                    await NavigateTo(new vwRegister(param));
                })
            });

            sl.Children.Add(new CustomButton("")
            {
                Text = "LOGIN",
                BgColor = COLORS.Brown,
                Command = new Command(async () =>
                {
                    // The email is checked before the password, and either failure ends the
                    // command without a request.
                    if (!e_email.IsValid(EntryTypes.email))
                    {
                        return;
                    }
                    if (!e_password.IsValid(EntryTypes.password))
                    {
                        return;
                    }
                    BusyIndicator.IsBusy = true;
                    var result = await Apps.Login(e_email.Text, e_password.Text, false);
                    BusyIndicator.IsBusy = false;
                    // A false result leaves the user on this form, since this command shows no
                    // message of its own.
                    if (result)
                    {

                        App.Instance.ClearNavigationThenGotoPage(new vwLogedIn());
                    }
                })
            });
            // These are set on the inner Entry after the controls are added.
            e_password.Entry.IsPassword = true;
            this.e_email.Entry.Keyboard = Keyboard.Email;

            var btforgot = new CustomButton("")
            {
                Text = "Lupa Password?",

                Command = new Command(() =>
                {
                    // The URL is built by appending to APIServer, so that value must end with a
                    // separator, as the API URLs elsewhere also assume.
                    Device.OpenUri(new System.Uri(string.Format("{0}forgotpassword", Apps.APIServer)));

                })
            };
            btforgot.Label.TextColor = Color.FromHex(COLORS.Black);
            btforgot.BackgroundColor = Color.Transparent;
            sl.Children.Add(btforgot);

            this.SetContent(sl);
        }
    }
}
