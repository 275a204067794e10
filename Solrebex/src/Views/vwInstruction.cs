/*
 * Black instructions page that pairs three step icons with their texts in a three-row grid. Below
 * the grid, one button pushes the scanner and another pops back.
 */
using System;
using Solrebex.Shared;
using Xamarin.Forms;

namespace Solrebex.Views
{
    public class vwInstruction : BasePage
    {
        public CustomImage img1 { get; private set; }
        public CustomImage img2 { get; private set; }
        public CustomImage img3 { get; private set; }
        public vwInstruction() : base(false,true)
        {

            StackLayout sl = new StackLayout();
            sl.BackgroundColor = Color.Black;
            sl.Children.Add(new Label()
            {
                Text = "Petunjuk Penggunaan",
                TextColor = Color.White,
                Margin = new Thickness(0,Apps.TOP_MARGIN,0,0),
                Style = (Style)Xamarin.Forms.Application.Current.Resources["labelHeader"]
            });


            // The height tracks the screen width, for example 0.35 × 360 = 126, and the three
            // default rows split it equally into 42 each.
            var grid = new Grid()
            {
                Margin = new Thickness(15, 25),
                HeightRequest = DeviceProperty.ScrW * 0.35
            };

            // The 3:7 star widths split the inner width. On a 360-wide screen that is 360 − 2×15 =
            // 330, giving 99 for the icons and 231 for the text.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { });
            grid.RowDefinitions.Add(new RowDefinition() { });
            grid.RowDefinitions.Add(new RowDefinition() { });

            // The trailing arguments are column then row, so the icons fill column 0 in rows 0, 1
            // and 2.
            grid.Children.Add( img1 = new CustomImage(false)
            {
                Source = "ins_1.png",
                WidthRequest = DeviceProperty.ScrW * 0.1
            }, 0, 0);
            grid.Children.Add(img2 = new CustomImage(false)
            {
                Source = "ins_2.png",
                WidthRequest = DeviceProperty.ScrW * 0.1
            }, 0, 1);
            grid.Children.Add(img3 = new CustomImage(false)
            {
                Source = "ins_3.png",
                WidthRequest = DeviceProperty.ScrW * 0.1
            }, 0, 2);

            // AspectFit keeps each icon's proportions inside the narrow cell instead of cropping
            // or stretching it.
            img1.Image.Aspect = Aspect.AspectFit;
            img2.Image.Aspect = Aspect.AspectFit;
            img3.Image.Aspect = Aspect.AspectFit;

            // The step texts go in column 1, each on the same row as its icon.
            grid.Children.Add(new Label()
            {
                Text = "Scan QR Code SELMEDOR yang Anda temukan saat event berlangsung untuk mendapatkan poin",
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Start,
            }, 1, 0);
            grid.Children.Add(new Label()
            {
                Text = "Pilih item yang Anda inginkan untuk di-redeem",
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.White
            }, 1, 1);
            grid.Children.Add(new Label()
            {
                Text = "Kunjungi booth SELMEDOR untuk proses autentikasi dan ambil merchandise Anda",
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Start
            }, 1, 2);




            sl.Children.Add(grid);
            sl.Children.Add(new CustomButton("")
            {
                WidthRequest = Apps.BUTTON_WIDTH,
                Text = "SCAN QRCODE",
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 30, 0, 0),
                Command = new Command(async () =>
                {
                    await NavigateTo(new vwScanning());
                })
            });
            sl.Children.Add(new CustomButton("")
            {
                WidthRequest = Apps.BACK_BUTTON_WIDTH,
                Margin = Apps.BOTTOM_MARGIN,

                Text = "KEMBALI",
                HorizontalOptions = LayoutOptions.Center,

                BackgroundColor = Color.FromHex(COLORS.Gray),
                Command = new Command(async () =>
                {
                    await Navigation.PopAsync();
                })
            });
            this.SetContent(sl);
            // The content margin is zeroed after SetContent so the black stack is not inset from
            // the page edges.
            this.g_content.Margin = new Thickness(0);
        }
    }
}
