using Xamarin.Forms;

namespace Brinetix
{
    /// <summary>
    /// Page that wears App.xaml's ContentPageTemplate: the toolbar with imgBack and imgProfile,
    /// whose taps App handles. Like Login, it has no navigation bar.
    /// </summary>
    public class BaseContentPage : ContentPage
    {
        public BaseContentPage()
        {
            ControlTemplate = (ControlTemplate)Application.Current.Resources["ContentPageTemplate"];
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
