/*
 * Confirms a finished redeem by naming the prize, with one button back to vwHome. The button
 * clears navigation first, so going back cannot return to the redeem scanner.
 */
using Solrebex.Shared;
using Xamarin.Forms;

namespace Solrebex.Views
{
    public class vwRedeemSuccess : BasePage
    {        
        public vwRedeemSuccess(Prize prize) : base(false,false)
        {
            var cont = new StackLayout()
            {
                Margin = 50,
                HeightRequest = DeviceProperty.ScrH * 0.5,
                VerticalOptions = LayoutOptions.Center,

                Children =
                {
                    new Label() { Text = $"Sukses meredeem {prize.Name}!" ,Style = (Style)Application.Current.Resources["labelHeader"]},
                    new CustomButton("")
                    {
                        Text = "Selesai", Command = new Command(
                        ()=> 
                        { App.Instance.ClearNavigationThenGotoPage(new vwHome(true)); }),
                        WidthRequest = Apps.BACK_BUTTON_WIDTH,HorizontalOptions = LayoutOptions.Center,
                        Margin = new Thickness(0,50,0,0)
                    }
                }
            };

            SetContent(cont);
            // Set after SetContent, so the stack's own 50-unit margin is the page's only inset.
            g_content.Margin = 0;
        }
    }
}
