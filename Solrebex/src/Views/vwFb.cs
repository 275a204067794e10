/*
 * Shows a page that invites the user to visit a Facebook page, with a button that opens it, and
 * marks its menu icon as active.
 */
using System;

using Xamarin.Forms;
using Solrebex.Shared;

namespace Solrebex.Views
{
    public class vwFb : BaseAppPage
    {
        public vwFb()
        {
            StackLayout sl;
            SetAppContent(sl = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(30),
                Children = {
                    new Label { Text = "Kunjungi dan Like Facebook Page kami untuk mendapatkan info terkini" },
                    new Image {  },
                    new CustomButton("") { Margin = new Thickness(0, 20), Text = "KUNJUNGI", Command = new Command(() => {
                        // Device.OpenUri hands the link to the device instead of loading it inside
                        // the app.
                        Device.OpenUri(new Uri("https://www.facebook.com/examplebrandpage/"));
                    }) }
                }
            });

            SetActiveMenu(ICONS.FaceBook);
        }
    }
}
