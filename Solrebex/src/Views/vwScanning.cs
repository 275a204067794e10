/*
 * A scanner page for collecting points. Each time it appears it builds a ZXing view, and a timer
 * refocuses the camera while the page is in front. The first code read stops scanning and is
 * parsed as a JSON QrModel, whose fields are posted to the point endpoint. On success the server's
 * totals are copied onto LoginUser and vwQRCodeInfo opens. A bad code or a lost connection resets
 * navigation to vwIntro, while a server refusal pops back.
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
    public class vwScanning : BasePage
    {
        public ZXingScannerView zxing { get; private set; }
        public vwScanning() : base(false, true)
        {
        }

        /// <summary>
        /// Builds a new scanner and the whole layout on each call and installs it with SetContent.
        /// OnAppearing calls this every time the page shows.
        /// </summary>
        private void StartCamera()
        {
            zxing = new ZXingScannerView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            zxing.IsScanning = true;
            // A TimeSpan of (0, 0, 0, 5, 0) is 5 seconds, so autofocus is retried every 5 seconds
            // until the callback returns false.
            Device.StartTimer(new TimeSpan(0, 0, 0, 5, 0), () =>
            {
                // Ends once the scanner has read a code or the page is no longer in front.
                if (zxing == null || Apps.CurrentPage != this)
                    return false;

                if (zxing.IsScanning)
                    zxing.AutoFocus();

                return true;
            });
            // The handler hops to the main thread before touching views or navigating.
            zxing.OnScanResult += (result) =>
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // A code reported again before the first report stopped the scanner is dropped.
                    if (zxing == null)
                        return;

                    // Setting zxing to null is the guard against repeated reports, and it also
                    // stops the timer at its next tick.
                    zxing.IsAnalyzing = false;
                    zxing.IsScanning = false;
                    zxing.IsVisible = false;
                    zxing = null;
                    try
                    {
                        // The code's text must be QrModel JSON; anything else throws into the
                        // catch below.
                        var r = JsonConvert.DeserializeObject<QrModel>(result.Text);
                        // Only Code, Name and Point are posted, whatever else the code carries.
                        var param = new
                        {
                            r.Code,
                            r.Name,
                            r.Point
                        };

                        var url = $"{Apps.APIServer}api/mobile/point";
                        BusyIndicator.IsBusy = true;

                        var res = await Helpers.PostWebRequest(url, JsonConvert.SerializeObject(param), true, 20, true, true);
                        BusyIndicator.IsBusy = false;
                        if (res == null)
                        {
                            await DisplayAlert("Oops!", "Mohon periksa koneksi internet anda!", "Ok");
                            App.Instance.ClearNavigationThenGotoPage(new vwIntro());
                            return;
                        }
                        if (res.StatusCode != HttpStatusCode.OK)
                        {
                            var err = JsonConvert.DeserializeObject<HttpClientErrorResponse>(res.GetResult());
                            await DisplayAlert("Oops!", err.Message, "Ok");
                            await Navigation.PopAsync();
                            return;
                        }

                        var param_res = JsonConvert.DeserializeObject<QRResult>(res.GetResult());
                        // With no signed-in profile, an empty one is created so the totals can be
                        // kept.
                        if (Apps.LoginUser == null)
                            Apps.LoginUser = new AspNetUserProfile();

                        // The server's totals replace the local ones rather than being added to
                        // them.
                        Apps.LoginUser.TotalPoint = param_res.TotalPoint;
                        Apps.LoginUser.RedeemPoint = param_res.RedeemPoint;

                        await NavigateTo(new vwQRCodeInfo(param_res));
                    }
                    catch(Exception ex)
                    {
                        await DisplayAlert("Oops!", "Pastikan anda menscan QR Code yang benar!", "Ok");
                        App.Instance.ClearNavigationThenGotoPage(new vwIntro());
                    }                    
                });

            var grid = new Grid() { };

            grid.Children.Add(zxing);
            FontIcon btn_flash = new FontIcon(ICONS.Bulb,35) { Margin = 20,VerticalOptions = LayoutOptions.Start,HorizontalOptions = LayoutOptions.End };
            btn_flash.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(()=> 
            {
                // Each tap flips the torch and turns the icon red while it is on and white when
                // off.
                zxing.IsTorchOn = !zxing.IsTorchOn;
                btn_flash.TextColor = zxing.IsTorchOn ? Color.FromHex(COLORS.Red) : Color.FromHex(COLORS.White);
            }) });

            grid.Children.Add(btn_flash);

            grid.Children.Add(new CustomButton("") { WidthRequest = Apps.BACK_BUTTON_WIDTH, HorizontalOptions = LayoutOptions.Center, BgColor = COLORS.Gray, Text = "KEMBALI", Command = new Command(async () => {
                // Clearing CurrentPage stops the focus timer at its next tick. Until another page
                // sets it again, Apps.DisplayAlert shows nothing.
                Apps.CurrentPage = null;
                await Navigation.PopAsync();
            }),VerticalOptions = LayoutOptions.End, Margin = new Thickness(0,0,0,Apps.BOTTOM_MARGIN) });

            SetContent(grid);
            // The content starts TOP_CONTENT_MARGIN (115) down, leaving room for the instruction
            // label added to g_main below.
            g_content.Margin = new Thickness(0, Apps.TOP_CONTENT_MARGIN,0,0);


            g_main.Children.Add(new Label()
            {                
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Silahkan Scan QR Code untuk mengumpulkan poin",
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(20,Apps.TOP_MARGIN,10,0),
                WidthRequest = DeviceProperty.ScrW * 0.45,
                });
        }
        /// <summary>
        /// The camera is rebuilt on every appearance.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                StartCamera();
            }
            catch (Exception ex)
            {
                // The alert is started without being awaited, so OnAppearing returns at once.
                Apps.DisplayAlert("error", ex.Message, "Ok");
            }
        }
    }
}
