/*
 * Welcome page shown after login. It greets the user by first name and offers the instructions
 * page or the QR scanner. Its relabeled back button skips ahead to the home page.
 */
using System;
using Solrebex.Shared;
using Xamarin.Forms;

namespace Solrebex.Views
{
    public class vwLogedIn : BasePage
    {
        public vwLogedIn() : base(true, true)
        {
            // The back button is repurposed to push vwHome instead of going back.
            BackButton.Text = "LEWATI";
            BackButton.Command = new Command(async () =>
            {
                await NavigateTo(new vwHome());
            });
            StackLayout sl = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Center
            };

            sl.Children.Add(new Label()
            {
                Text = "Selamat Datang"

            });
            sl.Children.Add(new Label()
            {
                Text = Apps.LoginUser.FirstName,
                FontSize = 22
            });

            sl.Children.Add(new CustomButton("")
            {
                Text = "PETUNJUK PENGGUNAAN",
                BgColor = COLORS.Gray,
                Command = new Command(async () =>
                {
                    await NavigateTo(new vwInstruction());
                })
            });
            sl.Children.Add(new Label()
            {
                Text = "atau",
                Margin = new Thickness(0,0,0,10)
            });
            sl.Children.Add(new CustomButton("")
            {
                Text = "SCAN QR CODE",
                Command = new Command(async () =>
                {
                    await NavigateTo(new vwScanning());
                })
            });


            this.SetContent(sl);
            // Insets the content by 10% of the screen width on each side.
            g_content.Margin = new Thickness(DeviceProperty.ScrW * 0.1, 0);
        }
    }
}
