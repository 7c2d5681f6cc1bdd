/*
 * Holds app-wide state and helpers for a Xamarin.Forms app: a static instance, a busy flag,
 * navigation through BaseNavigation, and one shared wait popup. Toolbar tap handlers look up the
 * back and profile images in the template of the page last passed to PageChange, spin them, then
 * navigate. A Busy scope keeps IsBusy set through the work and a trailing delay, so taps made
 * meanwhile are ignored. BaseNavigation must be assigned before the navigation methods are used.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Brinetix.Class;
using Brinetix.CustomControl;
using Brinetix.Pages;
using Brinetix.PopupPage;

namespace Brinetix
{
    public partial class App : Application
    {
        private bool _isBusy;
        private static App _instance;

        public static TimeSpan DefaultTaskDelay = TimeSpan.FromMilliseconds(500);
        public static TimeSpan DefaultTaskDelayShort = TimeSpan.FromMilliseconds(250);

        public bool IsBusy { get { return _isBusy; } set { _isBusy = value; OnPropertyChanged("IsBusy"); } }
        /// <summary>
        /// Set in the constructor, so it is null until the App has been built.
        /// </summary>
        public static App Instance { get { return _instance; } }
        private readonly Rg.Plugins.Popup.Pages.PopupPage _popWait;
        public INavigation BaseNavigation { get; set; }

        /// <summary>
        /// Yields null when BaseNavigation is unset; Last throws on an empty stack.
        /// </summary>
        public Page CurrentPage => BaseNavigation?.NavigationStack.Last();

        /// <summary>
        /// Set only by PageChange; both toolbar image lookups search this page's template.
        /// </summary>
        private Page CurrentAppearingPage { get; set; }

        public bool IsLoggedIn { get; set; }
        public ModelUsers usersModel { get; set; }
        public ModelUsers RequestRegisterModel { get; set; }

        public App()
        {
            _instance = this;
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                DependencyService.Get<IFontLoader>().LoadFile("MyriadPro-Bold.otf");
                DependencyService.Get<IFontLoader>().LoadFile("MyriadPro-Regular.otf");
            }
            // One Wait instance is reused, so HideWait removes the same object that ShowWait
            // pushed.
            _popWait = new Wait();
            var main = new MasterDetailMain { IsPresented = false };
            MainPage = main;
        }

        #region Navigation Bar

        private Image ToolBarBackButton { get { return FindTemplateElementByName<Image>(CurrentAppearingPage, "imgBack"); } }
        private Image ToolBarProfileButton { get { return FindTemplateElementByName<Image>(CurrentAppearingPage, "imgProfile"); } }

        /// <summary>
        /// Asks each internal child of the page to FindByName and returns the first hit; returns
        /// null for a null page or when no child holds the name.
        /// </summary>
        private T FindTemplateElementByName<T>(Page page, string name) where T : Element
        {
            IPageController p = page;
            if (p == null)
                return null;

            foreach (Element ie in p.InternalChildren)
            {
                T result = ie.FindByName<T>(name);
                if (result != null)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// IsBusy stays true through the spin, the navigation and the 500 ms delay, so a second tap
        /// in that window returns at once.
        /// </summary>
        private async void OnProfileButtonPressed(object sender, EventArgs e)
        {
            if (IsBusy)
                return;
            using (new Busy(this))
            {
                try
                {
                    await RotateImage(ToolBarProfileButton);
                    NavigateUnique(new Pages.Profile(Instance.usersModel), typeof(Pages.Profile));
                }
                finally
                {
                    await Task.Delay(DefaultTaskDelay);
                }
            }
        }


        /// <summary>
        /// The older page of type t is found before the push, so the lookup cannot match p. It is
        /// removed afterwards: [Main, Profile] plus a new Profile becomes [Main, new Profile].
        /// Errors such as an unset BaseNavigation are swallowed.
        /// </summary>
        public void NavigateUnique(Page p, Type t)
        {
            try
            {
                Page sayfaLast = BaseNavigation.NavigationStack.FirstOrDefault(q => q.GetType() == t);

                Navigate(p);

                if (sayfaLast != null)
                    BaseNavigation.RemovePage(sayfaLast);
            }
            catch (Exception)
            {
            }
        }

        private async void OnBackButtonPressed(object sender, EventArgs e)
        {
            if (IsBusy)
                return;
            using (new Busy(this))
            {
                try
                {

                    // Pops only when a page sits above the root. With one page the handler
                    // returns, but the finally delay still runs before the busy flag clears.
                    if (BaseNavigation.NavigationStack.Count > 1)
                    {
                        await RotateImage(ToolBarBackButton);
                        await BaseNavigation.PopAsync(false);
                    }

                    else
                        return;
                }
                finally
                {
                    await Task.Delay(DefaultTaskDelay);
                }
            }
        }

        /// <summary>
        /// The page is stored first, so it is recorded even if its template has no imgBack and the
        /// visibility line throws.
        /// </summary>
        public void PageChange(Page p, bool backButtonVisible)
        {
            try
            {
                CurrentAppearingPage = p;
                ToolBarBackButton.IsVisible = backButtonVisible;
            }
            catch (Exception)
            {
            }
        }

        public async void GotoMainPage()
        {
            await BaseNavigation.PushAsync(new MainPage(), false);
        }

        public async void Navigate(Page p)
        {
            await BaseNavigation.PushAsync(p, false);
        }

        /// <summary>
        /// Turns the image a full 360 degrees over 250 ms, then resets Rotation to 0. Otherwise the
        /// next RotateTo(360) would already be at its target and would not animate.
        /// </summary>
        private async Task RotateImage(Image i)
        {
            if (i == null)
                return;
            await i.RotateTo(360, 250, Easing.SinInOut);
            i.Rotation = 0;
        }
        #endregion


        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        public void ShowWait()
        {
            try
            {
                // Pushes only when no Wait popup is on the stack, so repeated calls do not stack
                // spinners.
                if (PopupNavigation.Instance.PopupStack.All(q => q.GetType() != typeof(Wait)))
                    ShowPopup(_popWait);
            }
            catch (Exception)
            {
            }
        }
        public async void ShowPopup(Rg.Plugins.Popup.Pages.PopupPage p)
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(p);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns the connection state at call time. When offline, a timer checks every 2 seconds
        /// and stops once connected, but it does not change the returned value.
        /// </summary>
        public bool CheckInternet()
        {
            bool ConnCheck = true;

            if (!CrossConnectivity.Current.IsConnected)
            {
                Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        return false;
                    }
                    return true;
                });
                ConnCheck = false;
            }
            return ConnCheck;
        }

        public void HideWait()
        {
            try
            {
                // Removes only when a Wait popup is actually on the stack.
                if (PopupNavigation.Instance.PopupStack.Any(q => q.GetType() == typeof(Wait)))
                    ClosePopup(_popWait);
            }
            catch (Exception)
            {
            }
        }

        public async void ClosePopup(Rg.Plugins.Popup.Pages.PopupPage p)
        {
            try
            {
                await PopupNavigation.Instance.RemovePageAsync(p);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets IsBusy on construction and clears it on Dispose; used in a using block, it clears
        /// the flag even if the awaited work throws.
        /// </summary>
        private class Busy : IDisposable
        {
            private readonly App _busyObject;
            private readonly object _sync = new object();

            public Busy(App busyObject)
            {
                _busyObject = busyObject;
                lock (_sync)
                {
                    _busyObject.IsBusy = true;
                }
            }

            public void Dispose()
            {
                lock (_sync)
                {
                    _busyObject.IsBusy = false;
                }
            }
        }
    }
}
