/*
 * Entry page for users who are not signed in. It offers Facebook sign-in through a platform
 * service, or email sign-in through vwLogin. Each time it appears it checks for a stored auth
 * token and, if that token still loads a profile, moves on to vwLogedIn.
 */
using System;
using System.Threading.Tasks;
using Solrebex.Services;
using Solrebex.Shared;
using Xamarin.Forms;

namespace Solrebex.Views
{
    class vwIntro : BasePage
    {
        public vwIntro() : base(true,false)
        {
            try
            {
                // Stores this page's navigation in the shared Apps.Navigation.
                Apps.Navigation = this.Navigation;

                // The negative top margin lifts the centered column by 20, and the column is sized
                // at 30% of the screen height.
                StackLayout mcol = new StackLayout()
                {
                    Margin = new Thickness(20, -20, 20, 20),
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 0.30 * DeviceProperty.ScrH
                };

                mcol.Children.Add(
                    new CustomButton(ICONS.FaceBook)
                    {
                        Text = "Lanjut dengan Facebook",
                        BgColor = COLORS.Blue,
                        Command = new Command(() =>
                        {
                            // The platform implementation resolved through DependencyService runs
                            // the Facebook authorization.
                            DependencyService.Get<IFacebookCommand>().Authorize();
                        })
                    }
                );
                mcol.Children.Add(
                        new Label()
                        {
                            Text = "atau",
                        }
                    );
                var btmail = new CustomButton("")
                {
                    Text = "Signup dengan Email",

                    Command = new Command(async () =>
                    {
                        await NavigateTo(new vwLogin());
                    })
                };
                btmail.Label.TextColor = Color.FromHex(COLORS.Black);
                btmail.BackgroundColor = Color.Transparent;
                mcol.Children.Add(btmail);
                this.SetContent(mcol);
                this.g_bgOpacity.IsVisible = false;
            }
            catch (Exception)
            {
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            CheckAuth();
        }

        /// <summary>
        /// An empty or missing token skips the check, which is the state the logout in vwProfile
        /// leaves behind. If LoadProfile returns false the user simply stays on this page.
        /// </summary>
        private async Task CheckAuth()
        {
            if(!string.IsNullOrEmpty(await DependencyService.Get<IFileOperations>().ReadFile(PATH.AUTH)))
            {
                BusyIndicator.IsBusy = true;
                var result = await LoadProfile();
                BusyIndicator.IsBusy = false;
                if (result)
                {
                    await NavigateTo(new vwLogedIn());
                }
            }

        }
    }
}
