using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Solrebex.Views;
using Solrebex.Shared;

namespace Solrebex
{
	public partial class App : Application
	{
		public static App Instance { get; set; }
		public App ()
		{
			// Set before anything else so pages built during startup can reach this instance
			// through App.Instance.
			Instance = this;

			InitializeComponent();

			MainPage = new CustomNavPage(new vwIntro());
		}

		public void ClearNavigationThenGotoPage(BasePage page)
		{
			// Replaces the whole stack, so Back cannot return to earlier pages; uses a plain
			// NavigationPage, not CustomNavPage.
			MainPage = new NavigationPage(page);
		}
		
		protected override void OnStart ()
		{
			// Handle when your app starts
		}

		protected override void OnSleep ()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume ()
		{
			// Handle when your app resumes
		}
	}
}
