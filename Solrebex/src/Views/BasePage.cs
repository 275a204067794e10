/*
 * Base page for the app: it hides the system navigation bar and stacks a translucent white
 * backdrop, a logo, the content grid, a popup grid and a busy indicator in one grid. Subclasses
 * add views with SetContent, show overlays with ShowPopup and ClosePopup, and push further pages
 * with NavigateTo. LoadProfile fetches the signed-in user's profile through Helpers.GetWebRequest,
 * using the stored token, stores it in Apps.LoginUser and reports success as a bool. OnAppearing
 * records the page in Apps.CurrentPage, which the back button clears and the BaseAppPage menu
 * reads.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

using Xamarin.Forms;

using Solrebex.Shared;
using Solrebex.Services;

namespace Solrebex.Views
{
    /// <summary>
    /// pAGE DASAR UNTUK SEMUA PAGE
    /// </summary>
    public class BasePage : ContentPage
    {
        /// <summary>
        /// Null when the page is built with hasBackButton false.
        /// </summary>
        public CustomButton BackButton { get; set; }
        public Grid g_content { get; private set; }
        /// <summary>
        /// White at 80% opacity, laid over the page's background image.
        /// </summary>
        public Grid g_bgOpacity { get; set; }
        public Grid g_popup { get; private set; }
        public BusyIndicator BusyIndicator { get; private set; }

        public Grid g_main { get; set; }

        /// <summary>
        /// All children of g_main share one cell, so the order they are added sets the stacking:
        /// backdrop, logo, content, popup, then busy indicator.
        /// </summary>
        public BasePage(bool hasBg = true, bool hasBackButton = true)
        {
            // Hides the bar so pages draw their own header and back button.
            NavigationPage.SetHasNavigationBar(this, false);

            this.BackgroundColor = Color.White;
            if(hasBg)
                this.BackgroundImage = "bg.jpg";
            
            // Side margins are 10% of screen width on each side.
            this.g_content = new Grid { Margin = new Thickness(0.1 * DeviceProperty.ScrW, Apps.TOP_CONTENT_MARGIN, 0.1 * DeviceProperty.ScrW, 0) };

            this.g_popup = new Grid { IsVisible = false };
            this.BusyIndicator = new BusyIndicator();

            this.g_main = new Grid();

            this.g_main.Children.Add(this.g_bgOpacity = new Grid {
                BackgroundColor = Color.White,
                Opacity = 0.8
            });
            
            // The logo sits at the top right, sized to 40% of the screen width.
            this.g_main.Children.Add(new Image
            {
                Source = "logo.png",
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = DeviceProperty.ScrW * 0.4,
                Margin = new Thickness(20, Apps.TOP_MARGIN, 20, 0)
            });

            if(hasBackButton)
            {
                BackButton = new CustomButton("")
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Text = "BATAL",
                    WidthRequest = Apps.BACK_BUTTON_WIDTH,
                    BgColor = COLORS.Gray,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 0, Apps.BOTTOM_MARGIN),
                    Command = new Xamarin.Forms.Command(async () =>
                    {
                        // Cleared before popping; OnAppearing of the revealed page sets it again.
                        Apps.CurrentPage = null;
                        await Navigation.PopAsync();
                    })
                };

                // Added before any SetContent call, so views added later draw above it in the same
                // cell.
                g_content.Children.Add(BackButton);
            }

            g_main.Children.Add(g_content);
            g_main.Children.Add(g_popup);
            // Added last so the busy indicator draws above the content.
            g_main.Children.Add(BusyIndicator);

            this.Content = g_main;
        }

        public void SetContent(View v)
        {
            this.g_content.Children.Add(v);
        }

        /// <summary>
        /// ClosePopup only hides the grid and does not remove children, so children from earlier
        /// calls remain in it.
        /// </summary>
        public void ShowPopup(View popup)
        {
            this.g_popup.IsVisible = true;
            this.g_popup.Children.Add(popup);
        }

        public void ClosePopup()
        {
            this.g_popup.IsVisible = false;
        }
        
        public async Task NavigateTo(BasePage page)
        {
            await Navigation.PushAsync(page);
        }
        
        /// <summary>
        /// Returns true only after a 200 response is parsed into Apps.LoginUser. A null result from
        /// GetWebRequest (network error, timeout, or a status other than 200 and 400) gives the
        /// connection alert, and a 401 returns false silently; GetWebRequest returns its own 401
        /// when the token file is empty.
        /// </summary>
        public async Task<bool> LoadProfile(bool redirect = true)
        {
            try
            {
                var url = string.Format("{0}api/mobile/profile", Apps.APIServer);
                BusyIndicator.IsBusy = true;
                // Waits up to 20 seconds, requires the stored token and has no anonymous fallback.
                var res = await Helpers.GetWebRequest(url, 20, true, false);
                BusyIndicator.IsBusy = false;

                if (res == null)
                {
                    await DisplayAlert("Oops!", "No connection or request timeout!", "Ok");
                    return false;
                }
                else
                {
                    var fo = DependencyService.Get<IFileOperations>();
                    // Any non-OK status, including 400, clears the stored token.
                    if (res.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        fo.SaveStringToFile(PATH.AUTH, string.Empty);
                        if (res.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            return false;
                        }
                        else
                        {
                            // A 400 body is read as HttpClientErrorResponse, and its Message is
                            // shown to the user.
                            var ret = JsonConvert.DeserializeObject<HttpClientErrorResponse>(res.GetResult());
                            await DisplayAlert("Oops!", ret.Message, "Ok");

                            return false;
                        }
                    }

                    Apps.LoginUser = JsonConvert.DeserializeObject<AspNetUserProfile>(res.GetResult());

                    return true;
                }
            }
            catch(Exception ex)
            {
                // Errors from reading or deserializing the response end here, and their message is
                // shown in an alert.
                await DisplayAlert("Oops!", ex.Message, "Ok");
                return false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Lets the bottom-bar taps ignore a tap on the menu item for the page already shown.
            Apps.CurrentPage = this;
        }
    }
}
