/*
 * Shows the prize list, fetching it again each time the page appears. LoadPrize clears the stack
 * and requests the prizes with authentication, then branches on the result. With no response it
 * shows a connection alert. A 401 sends the user to login, and any other failure shows the
 * server's message. On success it copies the user's point totals into the shared login user,
 * refreshes the point display and adds one GiftItem per prize.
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
    public class vwGift : BaseAppPage
    {
        public StackLayout sl { get; private set; }

        public vwGift()
        {
            sl = new StackLayout();
            var scrl = new ScrollView();
            scrl.Content = sl;

            SetAppContent(scrl);
            SetActiveMenu(ICONS.Gift);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // LoadPrize is not awaited, so OnAppearing returns while the request is still running.
            LoadPrize();
        }

        public async System.Threading.Tasks.Task LoadPrize()
        {
            // Clearing first stops repeated appearances from stacking duplicate items, and it
            // leaves the list empty if the request then fails.
            sl.Children.Clear();
            var url = string.Format("{0}api/mobile/prizes", Apps.APIServer);

            BusyIndicator.IsBusy = true;
            var res = await Helpers.GetWebRequest(url, 20, requireAuth: true);
            BusyIndicator.IsBusy = false;
            // A null result means no response came back at all, as opposed to an error status.
            if (res == null)
            {
                await Apps.DisplayAlert("Oops!", "Mohon periksa koneksi internet anda!", "OK");
                return;
            }

            if (res.StatusCode != HttpStatusCode.OK)
            {
                if (res.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // An unauthorized reply discards the navigation stack and restarts at the
                    // login page.
                    App.Instance.ClearNavigationThenGotoPage(new vwLogin());
                    return;
                }
                var jsonError = JsonConvert.DeserializeObject<HttpClientErrorResponse>(res.GetResult());

                await Apps.DisplayAlert("Oops!", jsonError.Message, "OK");
                return;
            }

            var cart = JsonConvert.DeserializeObject<CartModel>(res.GetResult());

            // The totals must be copied before UpdatePoinInfo runs so that it shows the server's
            // values.
            Apps.LoginUser.TotalPoint = cart.User.TotalPoint;
            Apps.LoginUser.RedeemPoint = cart.User.RedeemPoint;
            Apps.LoginUser.ItemsCollected = cart.User.ItemsCollected;
            UpdatePoinInfo();

            foreach (var prize in cart.Prizes)
            {
                this.sl.Children.Add(new GiftItem(prize, this));


            }
        }
    }
    public class CartModel
    {
        public List<Prize> Prizes { get; set; }
        public AspNetUserProfile User { get; set; }
    }
}
