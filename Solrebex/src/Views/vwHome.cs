/*
 * Home page that lists headlines from the server as NewsItem views in an unscrolled stack.
 * LoadData clears the stack and fetches the headlines with authentication. It shows a connection
 * alert on no response and resets to the intro page on a 401. Any other failure shows the server's
 * message. The static Instance and the two Open methods let other code push the scanning pages
 * through this page's navigation.
 */
using System;
using System.Collections.Generic;
using Solrebex.Shared;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Solrebex.Views
{
    public class vwHome : BaseAppPage
    {
        public StackLayout sl { get; private set; }
        private bool loadData;

        /// <summary>
        /// Holds the most recently constructed vwHome, including ones built with loading turned
        /// off.
        /// </summary>
        public static vwHome Instance { get; set; }

        public vwHome(bool _loaddata = true)
        {
            loadData = _loaddata;
            Instance = this;
            sl = new StackLayout();

            SetAppContent(sl);
            SetActiveMenu(ICONS.Home);
            // Loading starts from the constructor, not OnAppearing, so returning to this page does
            // not refetch; vwHome(false) is built only to carry a scanner and loads nothing.
            if (loadData)
                LoadData();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();


        }

        /// <summary>
        /// Like vwGift.LoadPrize, except that an unauthorized reply returns to vwIntro rather than
        /// vwLogin.
        /// </summary>
        public async System.Threading.Tasks.Task LoadData()
        {
            sl.Children.Clear();
            var url = string.Format("{0}api/mobile/products", Apps.APIServer);

            BusyIndicator.IsBusy = true;
            var res = await Helpers.GetWebRequest(url, 20, requireAuth: true);
            BusyIndicator.IsBusy = false;
            if (res == null)
            {
                await Apps.DisplayAlert("Oops!", "Mohon periksa koneksi internet anda!", "OK");
                return;
            }

            if (res.StatusCode != HttpStatusCode.OK)
            {
                if (res.StatusCode == HttpStatusCode.Unauthorized)
                {
                    App.Instance.ClearNavigationThenGotoPage(new vwIntro());
                    return;
                }
                var jsonError = JsonConvert.DeserializeObject<HttpClientErrorResponse>(res.GetResult());
                await Apps.DisplayAlert("Oops!", jsonError.Message, "OK");
                return;
            }

            var hs = JsonConvert.DeserializeObject<List<Headline>>(res.GetResult());
            foreach (var h in hs)
            {
                // Each headline view gets this page so it can navigate from the list.
                this.sl.Children.Add(new NewsItem(this, h));
            }
        }

        internal async Task OpenScanning()
        {
            await NavigateTo(new vwScanning());
        }

        internal async Task OpenScanningRedeem(Prize p)
        {
            await NavigateTo(new vwScanningRedeem(p));
        }
    }
}
