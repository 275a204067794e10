/*
 * Shows the outcome of a point scan: the returned image and description in a scrolling area, with
 * the collected points and a button leading on to vwHome beneath it. All values come from the
 * QRResult that vwScanning receives from the server.
 */
using Solrebex.Shared;
using System;
using Xamarin.Forms;

namespace Solrebex.Views
{
    public class vwQRCodeInfo : BasePage
    {
        public vwQRCodeInfo(QRResult param) : base(false, false)
        {
            var content = new StackLayout();
            // The image is a quarter of the screen height tall; for an 800-unit screen that is
            // 200.
            content.Children.Add(new CustomImage(true)
            {
                Source = param.Image,
                HeightRequest = DeviceProperty.ScrH * 0.25,
                VerticalOptions = LayoutOptions.Start,
                Image = {  Aspect = Aspect.AspectFit  }

            });

            content.Children.Add(new Label()
            {
                Text = param.Description,
                VerticalOptions = LayoutOptions.Start
            });

            var description = new ScrollView()
            {
                Content = content,
                Margin = new Thickness(0, 0, 0, 15),
            };

            var cont = new Grid();
            // The 8 : 2 star rows give the scrolling description 80% of the grid's height and the
            // points row 20%.
            cont.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(8, GridUnitType.Star) });
            cont.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });

            cont.Children.Add(description, 0, 0);
            var row2 = new StackLayout();
            row2.Children.Add(new Label()
            {   Text = $"POIN TERKUMPUL : {param.Value}"            });

            row2.Children.Add(new CustomButton(""){
                Margin = 15,
                WidthRequest = Apps.BACK_BUTTON_WIDTH, Text = "LANJUT", Command = new Command( async () =>
                {
                    // Goes on to vwHome(true) through the page's own NavigateTo.
                    await NavigateTo(new vwHome(true));
                }) });
            cont.Children.Add(row2, 0, 1);
            SetContent(cont);
        }
        
    }
}
