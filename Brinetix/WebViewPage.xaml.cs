/*
 * Page that checks connectivity once, at construction. If the device is online, it loads a fixed
 * stream URL in a WebView; otherwise it shows a warning popup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Brinetix.Class;
using Brinetix.PopupPage;

namespace Brinetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : BaseContentPage
    {
        string tvUrl = "https://tv-stream.example/live/playlist.m3u8"; 
        public WebViewPage()
        {
            InitializeComponent();
            App.Instance.PageChange(this,true);
            Init();
        }

        private void Init()
        {
            if (App.Instance.CheckInternet())
            {
                WebView webView = new WebView
                {
                    Source = tvUrl
                };
                // Replaces the content loaded from XAML; that content stays only when offline.
                Content = webView;
            }
            else
            {
                App.Instance.ShowPopup(new CustomAlert(AlertType.Warning,"İnternet bağlantısı bulunamadı."));
            }
        }
    }
}
