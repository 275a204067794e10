/*
 * A registration form that is prefilled from an AuthParam and submits through Apps.Register.
 * Register logs in on success, after which the page opens vwLogedIn. In Facebook mode the email
 * and password fields are hidden and their checks skipped, so the values prefilled by
 * ExternalLogin are sent unchanged.
 */
using Solrebex.Shared;
using System;
using Xamarin.Forms;

namespace Solrebex.Views
{
    public class vwRegister : BasePage
    {
        public vwRegister(AuthParam param,bool fb = false) : base(true,false)
        {
            // Each CustomEntry is stored in its property by an assignment expression inside the
            // initializer, so the handlers and the setup lines below can reach it.
            var content = new StackLayout()
            {
                Children =
                {
                    (e_email = new CustomEntry() {  Label = "Email"}),
                    (e_password = new CustomEntry() { Label = "Password"}),
                    (e_name = new CustomEntry() { Label = "Nama Lengkap"}),
                    (e_phone = new CustomEntry() {  Label = "Nomor HP"}),
                    (e_company = new CustomEntry () { Label = "Perusahaan (Opsional)"}),
                    new CustomButton("")
                    {
                        Text = "REGISTER",Command = new Command( async () =>
                        {
                            // Checks run in order and stop at the first invalid field. Company is
                            // never checked because it is optional.
                            if(!fb)
                            {
                                if (!e_email.IsValid(EntryTypes.email))
                                    return;

                                if (!e_password.IsValid(EntryTypes.password))
                                    return;
                            }
                            

                            if (!e_name.IsValid(EntryTypes.text))
                                return;
                            if (!e_phone.IsValid(EntryTypes.text))
                                return;
                                                        
                             // Builds a fresh AuthParam from the form's fields. Only SocialId is
                             // carried over from the incoming param.
                             var param_auth = new AuthParam()
                            {
                                UserName = e_email.Text,
                                Company = e_company.Text,
                                Password = e_password.Text,
                                Contact = e_phone.Text,
                                FirstName = e_name.Text,
                                SocialId = param.SocialId                                
                            };
                            // Source is "Facebook" whenever a SocialId came in, and an empty
                            // string otherwise.
                            param_auth.Source = !string.IsNullOrEmpty(param.SocialId) ? "Facebook" : "";

                            BusyIndicator.IsBusy = true;
                            // On failure Register has already shown its own alert, so the page
                            // simply stays open.
                            var registered = await Apps.Register(param_auth);
                            BusyIndicator.IsBusy = false;
                            if (registered)
                                await NavigateTo(new vwLogedIn());
                    }) },
                    new CustomButton("")
                    {
                        BgColor = COLORS.Gray,Text = "BATAL",Command = new Command(async () =>
                        {
                            // Cancelling pops back to whatever page pushed this one.
                            await this.Navigation.PopAsync();
                        })
                    },
                }
                ,VerticalOptions = LayoutOptions.Center
            };

            e_email.Entry.Keyboard = Keyboard.Email;
            e_password.Entry.IsPassword = true;
            e_phone.Entry.Keyboard = Keyboard.Telephone;
            // Fills the fields from param after they exist. In Facebook mode these hidden values
            // are what gets submitted.
            e_email.Text = param.UserName;
            e_name.Text = param.FirstName;
            e_password.Text = param.Password;

            if(fb)
            {
                e_email.IsVisible = false;
                e_password.IsVisible = false;
            }

            // The scroll view's -5 right margin and the content's +5 cancel out. The content keeps
            // its width while the scroll area reaches 5 units further right.
            var scrl = new ScrollView()
            {
                Margin = new Thickness(0, 0, -5, 0)
            };
            content.Margin = new Thickness(0,  0, 5, 0);           
            scrl.Content = content;           
            SetContent(scrl);           
        }

        public CustomEntry e_email { get; private set; }
        public CustomEntry e_password { get; private set; }
        public CustomEntry e_name { get; private set; }
        public CustomEntry e_phone { get; private set; }
        public CustomEntry e_company { get; private set; }
    }
}
