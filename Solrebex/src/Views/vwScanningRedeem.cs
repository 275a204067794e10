/*
 * A scanner page that confirms a chosen prize at the counter. Each time it appears it builds a
 * ZXing view, and a 3-second timer keeps refocusing while the page is in front. A code read is
 * sent as raw text to validate_redeem. On a 200 reply Apps.Redeem runs, and if it succeeds the
 * prize's points are added to LoginUser.RedeemPoint before vwRedeemSuccess opens. A server refusal
 * resets navigation to vwHome. A lost connection, a failed redeem or an exception restores the
 * same scanner through ScanAgain.
 */
using Solrebex.Shared;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Solrebex.Views
{
    class vwScanningRedeem : BasePage
    {
        /// <summary>
        /// The prize chosen before scanning, used both to redeem and to add its points afterwards.
        /// </summary>
        Prize _prize;
        public vwScanningRedeem(Prize prize) : base(false, true)
        {
            _prize = prize;
        }

        public ZXingScannerView zxing { get; private set; }

        private void StartCamera()
        {
            zxing = new ZXingScannerView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            zxing.IsScanning = true;
            // A TimeSpan of (0, 0, 0, 3, 0) is 3 seconds. A null zxing keeps the timer alive so
            // focusing resumes once ScanAgain restores the view.
            Device.StartTimer(new TimeSpan(0, 0, 0, 3, 0), () =>
            {
                // Ends once the page is no longer in front; while a code is checked it waits.
                if (Apps.CurrentPage != this)
                    return false;
                if (zxing == null)
                    return true;

                if (zxing.IsScanning)
                    zxing.AutoFocus();

                return true;
            });
            zxing.OnScanResult += (result) =>
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // A code reported again before the first report stopped the scanner is dropped.
                    var scanner = zxing;
                    if (scanner == null)
                        return;
                    // Where an attempt fails the user stays on this page and scans again.
                    void ScanAgain()
                    {
                        zxing = scanner;
                        // The chained assignment sets IsAnalyzing, IsScanning and IsVisible all
                        // back to true.
                        zxing.IsVisible = zxing.IsScanning = zxing.IsAnalyzing = true;
                    }

                    zxing.IsAnalyzing = false;
                    zxing.IsScanning = false;
                    zxing.IsVisible = false;
                    zxing = null;
                    try
                    {
                        // The scanned text is sent unparsed as the only field.
                        var param = new
                        {
                            Code = result.Text
                        };

                        var url = $"{Apps.APIServer}api/mobile/validate_redeem";
                        // This sets the page's IsBusy, not BusyIndicator.IsBusy as the other calls
                        // do.
                        IsBusy = true;

                        var res = await Helpers.PostWebRequest(url, JsonConvert.SerializeObject(param),true,20,true,true);
                        IsBusy = false;
                        if (res == null)
                        {
                            await DisplayAlert("Oops!", "Mohon periksa koneksi internet anda!", "OK");
                            ScanAgain();
                            return;
                        }
                        if (res.StatusCode != HttpStatusCode.OK)
                        {
                            var err = JsonConvert.DeserializeObject<HttpClientErrorResponse>(res.GetResult());
                            await DisplayAlert("Oops!", err.Message, "OK");
                            App.Instance.ClearNavigationThenGotoPage(new vwHome(true));
                            return;
                        }

                        // Redeem shows its own alerts, and on a 401 it has already sent the user
                        // to vwLogin before ScanAgain runs here.
                        if (await Apps.Redeem(_prize,this))
                        {
                            // A null Points adds 0. With RedeemPoint 100 and Points 25 the total
                            // becomes 125.
                            Apps.LoginUser.RedeemPoint += _prize.Points.GetValueOrDefault(); // sum up redeem values
                            await this.NavigateTo(new vwRedeemSuccess(_prize));
                        }
                        else
                            ScanAgain();
                    }
                    catch (Exception ex)
                    {
                        // Every exception gets the same format alert, and the user can scan again.
                        await DisplayAlert("Oops!", "Invalid Format!", "OK");
                        ScanAgain();
                    }                    
                });

            var grid = new Grid() { };
            
            grid.Children.Add(zxing);
            FontIcon btn_flash = new FontIcon(ICONS.Bulb, 35) { Margin = 20, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
            btn_flash.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    zxing.IsTorchOn = !zxing.IsTorchOn;
                    btn_flash.TextColor = zxing.IsTorchOn ? Color.FromHex(COLORS.Red) : Color.FromHex(COLORS.White);
                })
            });

            grid.Children.Add(btn_flash);
            // Back clears CurrentPage, which ends the focus timer at its next tick.
            grid.Children.Add(new CustomButton(""){BgColor = COLORS.Gray,Text = "KEMBALI", HorizontalOptions = LayoutOptions.Center, WidthRequest = Apps.BACK_BUTTON_WIDTH, Command = new Command(async () => { Apps.CurrentPage = null; await Navigation.PopAsync(); }), VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 0, Apps.BOTTOM_MARGIN) });

            SetContent(grid);
            // The content starts 20% of the screen height down; for an 800-unit screen that is
            // 160.
            g_content.Margin = new Thickness(0, (0.2 * DeviceProperty.ScrH), 0, 0);


            g_main.Children.Add(new Label()
            {
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Kunjungi staf kami dan scan QR Code untuk meredeem item yang telah dipilih.",
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(20,Apps.TOP_MARGIN,10,0),
                WidthRequest = DeviceProperty.ScrW * 0.45,
            });
        }
        /// <summary>
        /// The camera and layout are rebuilt each time the page appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            StartCamera();
        }
    }
}
