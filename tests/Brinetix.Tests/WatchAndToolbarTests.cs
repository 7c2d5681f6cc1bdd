/*
 * Tests the watch button and the toolbar back button on the logged-in app, and two custom controls
 * on their own. LogIn starts the app and logs in a freshly added user. The control tests call
 * Phone.Init instead of starting the app, and they build and use the controls on the main thread
 * through Phone.Main.Invoke.
 */
using Brinetix.CustomControl;
using Brinetix.Pages;
using Droid;
using Xamarin.Forms;
using Xunit;

namespace Brinetix.Tests
{
    public class WatchAndToolbarTests
    {
        private static void LogIn()
        {
            TestPhone.Start();
            TestPhone.LogIn(TestPhone.AddUser());
        }

        [Fact]
        public void Watch_Online_OpensTheStreamInAWebView()
        {
            LogIn();

            TestPhone.Tap("İZLE");

            var page = Assert.IsType<WebViewPage>(Screen.Top);
            var web = Assert.IsType<WebView>(page.Content);
            // The web view's source is a URL source that points at the live playlist.
            Assert.Equal("https://tv-stream.example/live/playlist.m3u8", ((UrlWebViewSource)web.Source).Url);
        }

        [Fact]
        public void ToolbarBack_PopsOnePageAndIgnoresATapWhileBusy()
        {
            LogIn();
            TestPhone.Tap("İZLE");
            TestPhone.Tap("imgProfile");
            Assert.Equal(new[] { typeof(Login), typeof(MainPage), typeof(WebViewPage), typeof(Profile) }, TestPhone.Stack());

            // These two taps are sent without waiting, so the second arrives while the first pop
            // is still running and is ignored. Only one page is removed.
            Screen.Tap("imgBack");
            Screen.Tap("imgBack");
            Screen.WaitIdle();
            Assert.Equal(new[] { typeof(Login), typeof(MainPage), typeof(WebViewPage) }, TestPhone.Stack());

            TestPhone.Tap("imgBack");
            Assert.Equal(new[] { typeof(Login), typeof(MainPage) }, TestPhone.Stack());
            // Back on MainPage, the toolbar renders no back button.
            Assert.DoesNotContain("imgBack", Screen.Render());
        }

        [Fact]
        public void CustomImage_TapRaisesImageClickedOnce()
        {
            Phone.Init();
            int clicks = 0;
            Phone.Main.Invoke(() =>
            {
                var image = new CustomImage();
                // clicks is captured by the handler and read after Invoke returns.
                image.ImageClicked += (s, e) => clicks++;
                ((TapGestureRecognizer)image.GestureRecognizers[0]).SendTapped(image);
            });

            // One tap must raise ImageClicked exactly once.
            Assert.Equal(1, clicks);
        }

        /// <summary>
        /// Each X in the mask takes one typed digit, and the other mask characters are inserted
        /// between digits. For example, "5551234567" becomes "555 123 45 67". Text that already has
        /// its separators is left as it is.
        /// </summary>
        [Theory]
        [InlineData("XX-XX-XXXX", "07031990", "07-03-1990")]
        [InlineData("XX-XX-XXXX", "07-03-1990", "07-03-1990")]
        [InlineData("XXX XXX XX XX", "5551234567", "555 123 45 67")]
        [InlineData("XXX XXX XX XX", "555 123 45 67", "555 123 45 67")]
        public void CustomImageEntry_MaskPutsItsSeparatorsIntoTypedText(string mask, string typed, string shown)
        {
            Phone.Init();
            // Both properties are set in one initializer on the main thread, and the formatted
            // Text is read back afterwards.
            var entry = Phone.Main.Invoke(() => new CustomImageEntry { Mask = mask, Text = typed });

            Assert.Equal(shown, entry.Text);
        }
    }
}
