/*
 * Profile editor for the signed-in user, prefilled from Apps.LoginUser. Saving validates the name
 * and phone and posts them with the company to the profile endpoint. On success it updates the
 * shared user, confirms, and resets navigation to a fresh vwHome. The header is replaced by a
 * logout button, and a reset-password link opens the server's page in the browser.
 */
using System;
using Solrebex.Shared;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Solrebex.Views
{
    public class vwProfile : BaseAppPage
    {
        public Label lb_reset { get; private set; }
        public CustomEntry e_email { get; private set; }
        public CustomEntry e_name { get; private set; }
        public CustomEntry e_phone { get; private set; }
        public CustomEntry e_company { get; private set; }

        public vwProfile()
        {

            StackLayout sl = new StackLayout();
            sl.Margin = new Thickness(DeviceProperty.ScrW * 0.1, 0);

            sl.Children.Add(e_name = new CustomEntry() { Label = "Nama Lengkap" });
            sl.Children.Add(e_phone = new CustomEntry() { Label = "Nomor HP" });
            sl.Children.Add(e_company = new CustomEntry() { Label = "Perusahaan (Opsional)" });
            sl.Children.Add(new CustomButton("")
            {
                WidthRequest = Apps.BUTTON_WIDTH,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Simpan Perubahan",

                Command = new Command(async () =>
                {
                    // Only the name and phone are validated, so the optional company can be empty.
                    if (!e_name.IsValid(EntryTypes.text))
                    {
                        return;
                    }
                    if (!e_phone.IsValid(EntryTypes.text))
                    {
                        return;
                    }
                    var url = string.Format("{0}api/account/profile", Apps.APIServer);


                    // The user is identified by the email held in the shared login user, not by a
                    // field on this page.
                    var param = new AuthParam()
                    {
                        UserName = Apps.LoginUser.Email,
                        FirstName = e_name.Text,
                        Company = e_company.Text,
                        Contact = e_phone.Text

                    };
                    BusyIndicator.IsBusy = true;
                    // The body is the AuthParam serialized with Newtonsoft.Json, and the request
                    // requires authentication.
                    var res = await Helpers.PostWebRequest(
                        url, JsonConvert.SerializeObject(param), true, requireAuth: true);
                    BusyIndicator.IsBusy = false;
                    if (res == null)
                    {
                        await Apps.DisplayAlert("Oops!", "Mohon periksa koneksi internet anda!", "OK");
                        return;
                    }

                    if (res.StatusCode != HttpStatusCode.OK)
                    {
                        // A refusal whose body is empty or not JSON shows the status's reason.
                        HttpClientErrorResponse jsonError = null;
                        try { jsonError = JsonConvert.DeserializeObject<HttpClientErrorResponse>(res.GetResult()); } catch (JsonException) { }

                        await Apps.DisplayAlert("Oops!", jsonError?.Message ?? res.ReasonPhrase, "OK");
                        return;
                    }
                    // The shared login user takes the new values only once the server has kept them.
                    Apps.LoginUser.FirstName = e_name.Text;
                    Apps.LoginUser.Contact = e_phone.Text;
                    Apps.LoginUser.Company = e_company.Text;
                    await Apps.DisplayAlert(MESSAGE.TITLE_SUCCESS, "Data telah disimpan", "OK");
                    // Resetting to a new vwHome reloads its headlines, because that page fetches
                    // in its constructor.
                    App.Instance.ClearNavigationThenGotoPage(new vwHome());
                })
            });
            var btreset = new CustomButton("")
            {
                Text = "Reset password",

                Command = new Command(() =>
                {
                    Device.OpenUri(new System.Uri(string.Format("{0}forgotpassword", Apps.APIServer)));

                })
            };
            btreset.BackgroundColor = Color.Transparent;
            btreset.Label.TextColor = Color.FromHex(COLORS.Black);
            sl.Children.Add(btreset);

            var scrl = new ScrollView();
           
            scrl.Content = sl;

            SetAppContent(scrl );
            SetActiveMenu(ICONS.Profile);


            // Clears whatever header content the base page added so that only the logout button
            // remains.
            g_header.Children.Clear();

            g_header.Children.Add(
           
            new CustomButton("")
            {

                WidthRequest = Apps.BACK_BUTTON_WIDTH,
               Text = "LOGOUT",
               VerticalOptions = LayoutOptions.Start,
               HorizontalOptions = LayoutOptions.Start,
               Command = new Command(() =>
               {
                   // The auth file is emptied before vwIntro appears, so its CheckAuth finds no
                   // token and does not sign the user back in.
                   DependencyService.Get<Solrebex.Services.IFileOperations>().SaveStringToFile(PATH.AUTH, "");
                   Apps.LoginUser = null;
                   App.Instance.ClearNavigationThenGotoPage(new vwIntro());
               })
            });

            // The fields are filled after the form is built, which requires Apps.LoginUser to be
            // non-null when the page is constructed.
            this.e_name.Text = Apps.LoginUser.FirstName;
            this.e_phone.Text = Apps.LoginUser.Contact;
            this.e_company.Text = Apps.LoginUser.Company;
        }


    }
}
