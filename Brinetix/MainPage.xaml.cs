/*
 * Landing page whose watch button opens the streaming page: a click shows the wait indicator,
 * checks connectivity through App.Instance, then either navigates to a new WebViewPage or shows a
 * warning alert.
 */
using Plugin.Settings;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Brinetix.Class;
using Brinetix.PopupPage;

namespace Brinetix
{
	[DesignTimeVisible(false)]
	public partial class MainPage : BaseContentPage
	{
		public MainPage()
		{
			InitializeComponent();
		}

		#region Default Methods
		protected override void OnAppearing()
		{
			base.OnAppearing();
			App.Instance.PageChange(this, false);
		}

		private async void BtnWatch_OnClicked(object sender, EventArgs e)
		{
			try
			{
				App.Instance.ShowWait();
				if (App.Instance.CheckInternet())
				{
					App.Instance.PageChange(this, true);
					App.Instance.Navigate(new WebViewPage());

					App.Instance.PageChange(this, true);
				}
				else
				{
					App.Instance.ShowPopup(new CustomAlert(AlertType.Warning, "Lütfen internet bağlantınızı kontrol edin"));
				}
			}
			finally
			{
				// Sits in finally, so the wait indicator is hidden even if navigation throws,
				// after a short pause set by App.DefaultTaskDelay.
				await Task.Delay(App.DefaultTaskDelay);
				App.Instance.HideWait();
			}
		}
		#endregion
	}
}
