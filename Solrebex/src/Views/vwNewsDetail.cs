/*
 * Detail page for one headline. It shows a NewsItem built with no owning page and the extra flag
 * inside a scroll view, and places a back button at the top left of the page grid.
 */
using System;
using Solrebex.Views;
using Xamarin.Forms;
using Solrebex.Shared;

namespace Solrebex.Views
{
    public class vwNewsDetail : BasePage
    {
        public vwNewsDetail(Headline headline) : base(false, false)
        {
            var news = new NewsItem(null, headline, true);
            ScrollView sl = new ScrollView()
            {
            };
            sl.Content = news;

            this.SetContent(sl);
            g_content.Margin = new Thickness(0, Apps.TOP_CONTENT_MARGIN, 0,0);

            // The back button goes onto g_main rather than into the scrolled content, so it stays
            // in place while the headline scrolls.
            this.g_main.Children.Add(
                new CustomButton("")
                {
                    Text = "KEMBALI",

                    WidthRequest = Apps.BACK_BUTTON_WIDTH,

                    HorizontalOptions = LayoutOptions.Start,
                    Command = new Command(async () =>
                    {
                        await Navigation.PopAsync();
                    }),
                    Margin = new Thickness(20, Apps.TOP_MARGIN)
                });
        }

    }
}
