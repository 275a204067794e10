/*
 * Holds app-wide message texts, color hex codes, icon glyph codes and screen size, alongside the
 * Xamarin.Forms controls the pages build from: a tappable frame button, a labeled entry with
 * inline validation, news and gift cards, an image with an optional spinner, and a busy overlay.
 * Colors go from COLORS hex strings through Color.FromHex into each control. Styles are looked up
 * by key in Application.Current.Resources, so those keys must be present before any of these
 * controls are built. DeviceProperty is static state that has to be filled before NewsItem is
 * created, because its image height comes from the screen width. The gift card hands redeeming
 * over to the home page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Solrebex.Shared
{
    /// <summary>
    /// User-facing alert texts; TITLE_FAIL is the alert title GiftItem shows when a redemption is
    /// refused for lack of points.
    /// </summary>
    public class MESSAGE
    {
        public static string TITLE_SUCCESS = "Sukses!";
        public const string TITLE_FAIL = "Oops!";
        public const string NO_INTERNET = "Mohon periksa koneksi internet anda!";
        public const string UNAUTHORIZED = "Mohon maaf, kami tidak dapat mengenali akun anda. Pastikan anda telah terdaftar!";
    }

    /// <summary>
    /// Static device values shared across the app; nothing in these files assigns them, so ScrW
    /// stays 0 until set elsewhere, which would give NewsItem images zero height.
    /// </summary>
    public class DeviceProperty
    {
        public static int ScrH { get; set; }
        public static int ScrW { get; set; }
        public static string OS { get; set; }
    }

    #region BASE UI
    /// <summary>
    /// A rounded Frame with a centered label that acts as a button; it has no click event, so
    /// actions are wired only through Command, which feeds the tap recognizer added in the
    /// constructor.
    /// </summary>
    public class CustomButton : Frame
    {
        public Label Label;
        /// <summary>
        /// Write-only; it forwards to the recognizer, so it works only once the constructor has
        /// created _tapgesture, which holds for object initializers such as the one in GiftItem.
        /// </summary>
        public ICommand Command
        {
            set => _tapgesture.Command = value; 
        }
        /// <summary>
        /// The text is stored upper-cased, so "redeem" reads back as "REDEEM"; the guard compares
        /// the raw value with the stored upper-case text, so setting the same lowercase string
        /// again rewrites it.
        /// </summary>
        public string Text
        {
            get => Label.Text;
            set
            {
                if(Label.Text != value)
                {
                    Label.Text = value.ToUpper();
                }
            }
        }

        string _bgcolor;
        /// <summary>
        /// Write-only hex string; _bgcolor lets a repeated value skip re-parsing, but it does not
        /// track BackgroundColor changed directly, as GiftItem does.
        /// </summary>
        public string BgColor
        {
            set
            {
                if(_bgcolor != value)
                {
                    _bgcolor = value;
                    BackgroundColor = Color.FromHex(value);
                }
            }
        }

        TapGestureRecognizer _tapgesture;

        /// <summary>
        /// With a non-empty icon, a 25-size FontIcon sits left of the label in a horizontally
        /// centered row; otherwise the label alone is the content. The defaults give a red,
        /// full-width bar 40 high with 15 units of space below.
        /// </summary>
        public CustomButton(string icon = "")
        {
            // The "labelButton" style key must exist in the application resources, since the
            // ResourceDictionary indexer throws on a missing key.
            Label = new Label
            {
                TextColor = Color.White,
                Margin = 5,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = Application.Current.Resources["labelButton"] as Style
            };

            HeightRequest = 40;
            HasShadow = false;
            Padding = 0;
            BackgroundColor = Color.FromHex(COLORS.Red);
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Start;
            Margin = new Thickness(0, 0, 0, 15);
            CornerRadius = 5f;

            if(!string.IsNullOrEmpty(icon))
            {
                var st = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,

                    Children = {
                        new FontIcon(icon) { Margin = 5 , FontSize = 25},
                        Label
                    }
                };

                Content = st;
            }
            else
            {
                Content = Label;
            }


            // The recognizer is added to the frame itself, so a tap anywhere on the button, icon
            // included, runs the command.
            _tapgesture = new TapGestureRecognizer();
            GestureRecognizers.Add(_tapgesture);
        }
    }

    /// <summary>
    /// Labeled text box: a caption, a white Entry inside a Frame whose own background shows around
    /// it as a border color, and a hidden error label beneath; errors turn that frame red and show
    /// the message.
    /// </summary>
    public class CustomEntry : StackLayout
    {
        public Label EntryLabel;
        public Entry Entry;
        public Frame frame { get; private set; }

        public string Label
        {
            set
            {
                if(EntryLabel.Text != value)
                {
                    EntryLabel.Text = value;
                }
            }
        }

        public string Text
        {
            get => Entry.Text;
            set
            {
                if (Entry.Text != value)
                {
                    Entry.Text = value;
                }
            }
        }

        public Label lb_error { get; private set; }

        /// <summary>
        /// Children stack in order caption, framed entry, error label. Subscribing to TextChanged
        /// means any edit clears an error that IsValid or SetError has shown.
        /// </summary>
        public CustomEntry()
        {
            Margin = new Thickness(0, 0, 0, 15);
            EntryLabel = new Label { };
            Entry = new Entry { BackgroundColor = Color.White, FontSize = 14, Margin = 5 };
            frame = new Frame { BackgroundColor = Color.FromHex(COLORS.BorderGray) };
            Grid g = new Grid
            {
                BackgroundColor = Color.White,
                Children = { Entry },
                Margin = 1
            };
            frame.Content = g;
            Entry.TextChanged += Entry_TextChanged;

            Children.Add(EntryLabel);
            Children.Add(frame);

            Children.Add(lb_error = new Label
            {
                IsVisible = false,
                TextColor = Color.FromHex(COLORS.Red),
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = 3,
                Style = Application.Current.Resources["labelSmall"] as Style
            });
        }

        /// <summary>
        /// Tests the current text against the rule for the type and on failure shows the message
        /// and returns false; on success it clears any earlier error and returns true. An email
        /// only has to be non-empty and contain both '@' and '.', so "a@b" fails while "a.b@c"
        /// passes. Every type other than email and password only needs non-empty text.
        /// </summary>
        public bool IsValid(EntryTypes type)
        {
            string message = "";

            switch (type)
            {
                case EntryTypes.email:
                    if (string.IsNullOrEmpty(Entry.Text) || !Entry.Text.Contains("@") || !Entry.Text.Contains("."))
                    {
                        message = "Mohon isi dengan email yang valid.";
                        SetError(message);
                        return false;
                    }
                    break;
                case EntryTypes.password:
                    if (string.IsNullOrEmpty(Entry.Text))
                    {
                        message = "Password harus diisi.";
                        SetError(message);
                        return false;
                    }
                    break;
                default:
                    if (string.IsNullOrEmpty(Entry.Text))
                    {
                        message = "Data tidak boleh kosong";
                        SetError(message);
                        return false;
                    }
                    break;
            }

            ClearError();
            return true;
        }

        /// <summary>
        /// Runs on every change, including ones made through the Text setter, so setting Text after
        /// IsValid hides the error.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearError();
        }

        /// <summary>
        /// SetError and ClearError keep the frame color and the error label in step; call them in
        /// pairs rather than changing either part alone.
        /// </summary>
        public void SetError(string msg)
        {
            frame.BackgroundColor = Color.FromHex(COLORS.Red);
            lb_error.Text = msg;
            lb_error.IsVisible = true;
        }

        public void ClearError()
        {
            frame.BackgroundColor = Color.FromHex(COLORS.BorderGray);
            lb_error.IsVisible = false;
            lb_error.Text = "";
        }
    }

    /// <summary>
    /// News card with a screen-wide image, title, relative publish date and content. In list mode
    /// (details false) the content goes through Limit(20) and a tap opens vwNewsDetail for the same
    /// headline; in detail mode the full content shows and no tap handler is attached.
    /// </summary>
    public class NewsItem : Grid
    {
        public NewsItem(Views.BaseAppPage _view, Headline headline, bool details = false)
        {
            // Built up front but attached only when details is false, at the end of the
            // constructor.
            var tapgesture = new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await _view.NavigateTo(new Views.vwNewsDetail(headline));
                })
            };

            var mainmargin = new Thickness(20, 5, 20, 0);

            var frame = new Frame { BackgroundColor = Color.FromHex(COLORS.BorderGray)};

            // The image height uses integer math on the screen width: ScrW 1080 gives 1080 * 9 /
            // 16 = 607. Code is used as the image source. A missing PublishDate becomes
            // default(DateTime) before formatting.
            var sl = new StackLayout
            {
                BackgroundColor = Color.FromHex(COLORS.SoftGray),
                Children = {
                    new CustomImage(true) { Source = headline.Code, HeightRequest = DeviceProperty.ScrW * 9 / 16 , Margin = 0},
                    new Label{Text = headline.Title, Style = Application.Current.Resources["labelHeader"] as Style, HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions = LayoutOptions.Start, Margin = mainmargin },

                    new Label{Text = headline.PublishDate.GetValueOrDefault().ToRelativeDateString(), HorizontalOptions = LayoutOptions.Start,
                        HorizontalTextAlignment = TextAlignment.Start,
                     Style = Application.Current.Resources["labelSmall"] as Style, Margin = new Thickness(20, 0, 20, 0)},

                    new Label{Text = details ? headline.Content: headline.Content.Limit(20), HorizontalTextAlignment = TextAlignment.Start,  HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(20, 5, 20,10)},
                }
            };

            // Padding 1 lets the BorderGray frame show as a one-unit outline around the SoftGray
            // stack.
            frame.Padding = 1;
            frame.Content = sl;

            VerticalOptions = LayoutOptions.Start;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            Children.Add(frame);

            if(!details)
                sl.GestureRecognizers.Add(tapgesture);
        }
    }

    /// <summary>
    /// Grid that layers an Image over an optional spinner in one cell; the spinner keeps running
    /// and is drawn beneath the image, which is added after it.
    /// </summary>
    public class CustomImage : Grid
    {
        public Image Image { get; set; }

        string src;
        /// <summary>
        /// The string goes straight into Image.Source through Xamarin's implicit
        /// string-to-ImageSource conversion.
        /// </summary>
        public string Source
        {
            get => src;
            set
            {
                if (src != value)
                {
                    src = value;
                    Image.Source = value;
                }
            }
        }

        public CustomImage(bool hasLoading = true)
        {
            Margin = 10;

            VerticalOptions = HorizontalOptions = LayoutOptions.FillAndExpand;

            if(hasLoading)
            {
                Children.Add(new ActivityIndicator { IsRunning = true, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, WidthRequest = 25, HeightRequest = 25 });
            }

            // src is still null here, so the image starts empty until Source is set.
            Children.Add(Image = new Image { Source = src, Aspect = Aspect.AspectFit, HorizontalOptions =  LayoutOptions.FillAndExpand,  VerticalOptions = LayoutOptions.FillAndExpand });
        }
    }

    /// <summary>
    /// Gift card laid out in three star columns at 25:40:35: the image, then name and stock, then
    /// either the point cost with a REDEEM button or, for an inactive prize, the redemption date.
    /// </summary>
    public class GiftItem : Grid
    {
        Views.vwGift _view;

        public GiftItem(Prize param, Views.vwGift v)
        {
            _view = v;

            Frame frame = new Frame { BackgroundColor = Color.FromHex(COLORS.BorderGray) };

            Grid g = new Grid
            {
                BackgroundColor = Color.FromHex(COLORS.SoftGray),
                ColumnDefinitions = {
                    new ColumnDefinition{ Width = new GridLength(25, GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(40, GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(35, GridUnitType.Star) }
                },
            };

            var infoStack = new StackLayout
            {
                Margin = new Thickness(5, 10),
                Children = {
                    new Label{Text = param.Name, Style = Application.Current.Resources["labelHeader"] as Style, HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions = LayoutOptions.Start  },
                    new Label{Text = $"{param.Stock} Stok tersedia", Style = Application.Current.Resources["labelSmall"] as Style, HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions = LayoutOptions.Start  },
                }
            };

            var actionStack = new StackLayout
            {
                Margin = new Thickness(5, 10, 15, 10),
                Children = {
                    new Label{Text = $"{param.Points} poin", Style = Application.Current.Resources["labelHeader"] as Style},
                    new CustomButton {Margin = new Thickness(0, 10), Text = "REDEEM",
                        Command = new Command(async ()=>{
                            // A tap does nothing when the prize has IsEnabled set or a stock of
                            // zero or less; the same test greys the button further down.
                            if(param.IsEnabled || param.Stock <= 0)
                                return;
     
                            // Available points are total minus redeemed: 500 total and 200
                            // redeemed leave 300, so a 350-point prize shows the alert and stops.
                            if(param.Points > Apps.LoginUser.TotalPoint - Apps.LoginUser.RedeemPoint)
                            {
                                await Apps.DisplayAlert(Shared.MESSAGE.TITLE_FAIL, "Mohon maaf, poin anda tidak mencukupi untuk meredeem item yang anda pilih!", "OK");
                                return;
                            }

                            // The navigation stack is replaced by a new home page before the
                            // redeem scan is opened through vwHome.Instance.
                            App.Instance.ClearNavigationThenGotoPage(new Views.vwHome(false));
                            await Views.vwHome.Instance.OpenScanningRedeem(param);
                        })
                    },
                }
            };

            if (param.IsEnabled || param.Stock <= 0)
            {
                // Index 1 is the CustomButton, after the points label; only its color changes, the
                // command stays attached and relies on the check inside it.
                actionStack.Children[1].BackgroundColor = Color.FromHex(COLORS.Gray);
            }


            CustomImage ci = new CustomImage(false) { Source = param.Image, Margin = 2};
            // Fill stretches the picture to its cell, replacing CustomImage's AspectFit.
            ci.Image.Aspect = Aspect.Fill;

            g.Children.Add(ci, 0, 0);
            g.Children.Add(infoStack, 1, 0);

            // IsActive picks the third column: the action stack, or a centered label with
            // LastUpdateDate in local time as "dd MMM yyyy"; a missing date shows
            // default(DateTime).
            if (param.IsActive)
            {
                g.Children.Add(actionStack, 2, 0);
            }
            else
            {
                g.Children.Add(new Label
                {
                    VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center,
                    Text = $"Telah diredeem pada\n{param.LastUpdateDate.GetValueOrDefault().ToLocalTime().ToString("dd MMM yyyy")}",
                    Style = Application.Current.Resources["labelSmall"] as Style,
                    Margin = new Thickness(10, 0)
                }, 2 , 0);
            }
            
            frame.Padding = 1;
            frame.Content = g;

            HeightRequest = 100;
            VerticalOptions = LayoutOptions.Start;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            Children.Add(frame);
        }
    }

    /// <summary>
    /// Overlay with a translucent black square and a red spinner stacked in one cell, hidden until
    /// IsBusy is set to true.
    /// </summary>
    public class BusyIndicator : Grid
    {
        /// <summary>
        /// IsBusy only mirrors IsVisible; there is no separate state.
        /// </summary>
        public bool IsBusy
        {
            get => IsVisible;
            set
            {
                if (IsVisible != value)
                    IsVisible = value;
            }
        }

        public BusyIndicator()
        {
            Children.Add(new Frame
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 100,
                WidthRequest = 100,
                CornerRadius = 5,
                BackgroundColor = Color.Black,
                Opacity = .7
            });

            Children.Add(new ActivityIndicator
            {
                HeightRequest = 40,
                WidthRequest = 40,
                Color = Color.FromHex(COLORS.Red),
                IsRunning = true,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            });

            IsVisible = false;
        }
    }

    /// <summary>
    /// NavigationPage subclass that adds nothing beyond taking the root page.
    /// </summary>
    public class CustomNavPage : NavigationPage
    {
        public CustomNavPage(ContentPage page) : base(page)
        {
        }
    }

    #endregion

    /// <summary>
    /// Hex strings for Color.FromHex; the fields are static and assignable, so a change affects
    /// only controls built afterwards.
    /// </summary>
    public class COLORS
    {
        public static string Red = "#ee1f25";
        public static string Brown = "#411213";
        public static string Gray = "#6d6f71";
        public static string Blue = "#4267ae";
        public static string SoftGray = "#f2f2f2";
        public static string BorderGray = "#ccc";
        public static string Black = "#000";
        public static string White = "#FFF";
    }

    /// <summary>
    /// Label that draws a glyph in the FontAwesome family; Text should hold one of the ICONS codes.
    /// Size defaults to 45, color to white.
    /// </summary>
    public class FontIcon : Label
    {

        /// <summary>
        /// Starts as White, so setting IconColor to COLORS.White changes nothing.
        /// </summary>
        string _color;

        public string IconColor
        {
            set
            {
                if(_color != value)
                {
                    _color = value;
                    TextColor = Color.FromHex(_color);
                }
            }
        }

        public const string Typeface = "FontAwesome";

        public FontIcon(string icon, int fontsize = 45)
        {
            _color = COLORS.White;

            FontFamily = Typeface;
            Text = icon;
            FontSize = fontsize;
            TextColor = Color.FromHex(COLORS.White);
            HorizontalTextAlignment = TextAlignment.Center;
            VerticalTextAlignment = TextAlignment.Center;
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Center;
        }
    }

    /// <summary>
    /// Code points for the FontAwesome font; they show as icons only in a label using that family,
    /// such as FontIcon.
    /// </summary>
    public class ICONS
    {
        public const string FaceBook = "\uF230";
        public const string Done = "\uF00C";
        public const string QrCode = "\uF029";
        public const string Refresh = "\uF021";
        public const string Gift = "\uF06B";
        public const string Profile = "\uF007";
        public const string Home = "\uF015";
        public const string Email = "\uF0E0";
        public const string Bulb = "\uF0E7";
    }
}
