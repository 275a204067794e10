/*
 * Builds the shared layout for the app's signed-in pages: a header showing remaining and used
 * points, a content area, and a five-icon bottom menu. The constructor builds a three-row grid,
 * hands it to BasePage.SetContent, then zeroes BasePage's content margin so the layout fills the
 * page. Subclasses put their view in through SetAppContent and highlight their own menu icon with
 * SetActiveMenu, as vwFb does. Menu taps read Apps.CurrentPage, which BasePage sets in
 * OnAppearing, to skip opening a page of the type already shown. UpdatePoinInfo reads
 * Apps.LoginUser, so the point labels change only when it is called again after the user is
 * loaded.
 */
using System;
using Xamarin.Forms;
using Solrebex.Shared;

namespace Solrebex.Views
{
	public class BaseAppPage : BasePage
	{
		/// <summary>
		/// Middle row of the layout; SetAppContent adds views here.
		/// </summary>
		public Grid g_appContent;
		/// <summary>
		/// Top row of the layout; it holds the points labels and is public, so code outside the
		/// class can add to it.
		/// </summary>
		public Grid g_header;
		/// <summary>
		/// Each icon is assigned once, inside the Children.Add calls in the constructor;
		/// SetActiveMenu and ClearActiveMenu only change their colors.
		/// </summary>
		public FontIcon btn_home { get; private set; }
        public FontIcon btn_fb { get; private set; }
        public FontIcon btn_qrcode { get; private set; }
        public FontIcon btn_gift { get; private set; }
        public FontIcon btn_profile { get; private set; }

		/// <summary>
		/// Set by UpdatePoinInfo from Apps.LoginUser.
		/// </summary>
		public Label lb_totalPoint { get; private set; }
        public Label lb_redeemedPoint { get; private set; }
		public Label lb_itemsCollected { get; private set; }
                
        /// <summary>
        /// No background image and no back button; the bottom bar replaces it.
        /// </summary>
        public BaseAppPage() : base(false, false)
		{
			// Header sits in the first row, alongside the logo that BasePage places at the top
			// right.
			this.g_header = new Grid()
			{
				Margin = new Thickness(20, Apps.TOP_MARGIN, 0, 0)
			};

			g_appContent = new Grid();

			var g_appBottom = new Grid
			{
				BackgroundColor = Color.Black
			};
            // Five equal star columns, one per menu icon, at column indices 0 to 4.
            g_appBottom.ColumnDefinitions.Add(new ColumnDefinition());
            g_appBottom.ColumnDefinitions.Add(new ColumnDefinition());
            g_appBottom.ColumnDefinitions.Add(new ColumnDefinition());
            g_appBottom.ColumnDefinitions.Add(new ColumnDefinition());
            g_appBottom.ColumnDefinitions.Add(new ColumnDefinition());

            // Glyph strings must match those passed to SetActiveMenu.
            g_appBottom.Children.Add(btn_home = new FontIcon(ICONS.Home, 45), 0, 0);
            g_appBottom.Children.Add(btn_fb = new FontIcon(ICONS.FaceBook, 45), 1, 0);
            g_appBottom.Children.Add(btn_qrcode = new FontIcon(ICONS.QrCode, 45), 2, 0);
            g_appBottom.Children.Add(btn_gift = new FontIcon(ICONS.Gift, 45), 3, 0);
            g_appBottom.Children.Add(btn_profile = new FontIcon(ICONS.Profile, 45), 4, 0);


            // The tap commands use the icon properties, so they are attached only after the
            // Children.Add calls above have assigned them.
            btn_home.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
			{
				// Home always rebuilds the stack, even when already on vwHome.
				App.Instance.ClearNavigationThenGotoPage(new vwHome(true));
			})});

			btn_fb.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () =>
			{
                // Apps.CurrentPage is set by BasePage.OnAppearing, so tapping the icon of the page
                // already shown does nothing; otherwise a new vwFb is pushed on top of the current
                // stack.
                if (Apps.CurrentPage is vwFb) return;
				await this.NavigateTo(new vwFb());
			}) });

			btn_qrcode.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () =>
			{
                // Only a current vwScanning page stops the tap; from any other page, vwHome
                // included, the stack is rebuilt.
                if (Apps.CurrentPage is vwScanning) return;
                // Resets the stack first, then opens scanning on the new vwHome through its static
                // Instance.
                App.Instance.ClearNavigationThenGotoPage(new vwHome(false));
                await vwHome.Instance.OpenScanning();
			})});

			btn_gift.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () =>
			{
                if (Apps.CurrentPage is vwGift) return;
                await this.NavigateTo(new vwGift());
			}) });

			btn_profile.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () =>
			{
                if (Apps.CurrentPage is vwProfile) return;
                await this.NavigateTo(new vwProfile());
			})});


            // Single-column grid; header, content and bottom bar take rows 0, 1 and 2.
            Grid g = new Grid();
            // Fixed top row, then content and bottom bar split 85:15 of the remaining height.
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Apps.TOP_CONTENT_MARGIN) });
            // Example: with 1000 units of height left after the top row, the content gets 850 and
            // the bottom bar gets 150.
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(85, GridUnitType.Star) });
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15, GridUnitType.Star) });
			g.Children.Add(this.g_header, 0, 0);
			g.Children.Add(this.g_appContent, 0, 1);
			g.Children.Add(g_appBottom, 0, 2);
            
			// The negative top margins pull each label up closer to the line above it.
			this.g_header.Children.Add(new StackLayout
			{
				Children = 
				{
					new Label{ Text = "Sisa Poin" , HorizontalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.Start },
                    (lb_totalPoint = new Label { Text = "0", HorizontalOptions = LayoutOptions.Start, FontSize = 30, HorizontalTextAlignment = TextAlignment.Start, Style = (Style)Application.Current.Resources["labelHeader"], Margin = new Thickness(0, -10, 0, 0) } ),
                    (lb_redeemedPoint = new Label { Text = "Poin terpakai : 0", HorizontalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(0, -10, 0, 0) } ),
                }, 
				HorizontalOptions = LayoutOptions.Start
            });

            // SetContent adds g to BasePage.g_content; zeroing its margin afterwards removes
            // BasePage's 10% side margins and top offset, so the header row supplies the top
            // spacing here.
            this.SetContent(g);
            this.g_content.Margin = 0;

            // Shows zeros until Apps.LoginUser is set.
            this.UpdatePoinInfo();
		}

        /// <summary>
        /// Sets all five icons white, then turns red the icon whose glyph equals the argument; a
        /// string that matches no icon leaves all five white.
        /// </summary>
        public void SetActiveMenu(string icon)
        {
            ClearActiveMenu();
            if (icon == ICONS.Home)
                btn_home.TextColor = Color.FromHex(COLORS.Red);
            if (icon == ICONS.FaceBook)
                btn_fb.TextColor = Color.FromHex(COLORS.Red);
            if (icon == ICONS.Profile)
                btn_profile.TextColor = Color.FromHex(COLORS.Red);
            if (icon == ICONS.QrCode)
                btn_qrcode.TextColor = Color.FromHex(COLORS.Red);
            if (icon == ICONS.Gift)
                btn_gift.TextColor = Color.FromHex(COLORS.Red);
        }

        public void UpdatePoinInfo()
        {
            // With no user loaded, the labels keep whatever text they already have.
            if (Apps.LoginUser != null)
            {
                // Example: a total of 120 and 150 redeemed gives -30, so 0 is shown, while the
                // used-points label still reads 150.
                int sisa = Apps.LoginUser.TotalPoint - Apps.LoginUser.RedeemPoint;
                // Remaining points are clamped at zero when redeemed exceeds total.
                lb_totalPoint.Text = (sisa < 0 ? 0 : sisa).ToString();

                lb_redeemedPoint.Text = "Poin terpakai : " + Apps.LoginUser.RedeemPoint.ToString();
            }
        }

        public void ClearActiveMenu()
        {
            btn_qrcode.TextColor = btn_profile.TextColor = btn_home.TextColor = btn_gift.TextColor = btn_fb.TextColor = Color.FromHex(COLORS.White);
        }

		/// <summary>
		/// The ScrollView wrapper lets content taller than the middle row scroll.
		/// </summary>
		public void SetAppContent(View v)
		{
            var sv = new ScrollView { };
            sv.Content = v;
            // Each call adds another ScrollView; it does not replace earlier content.
            g_appContent.Children.Add(sv);
        }
	}
}
