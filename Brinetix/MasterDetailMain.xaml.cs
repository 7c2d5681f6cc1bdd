/*
 * Root shell that shows MenuPage as the side menu and a NavigationPage rooted at Login as the
 * detail.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Brinetix.PopupPage;

namespace Brinetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailMain : MasterDetailPage
    {
        public MasterDetailMain()
        {
            InitializeComponent();
            IsPresented = false;
            Master = new MenuPage();
            Detail = new NavigationPage(new Login());
            MasterBehavior = MasterBehavior.SplitOnPortrait;
            
            // This must come after Detail is set, because it reads Detail's navigation stack.
            App.Instance.BaseNavigation = Detail.Navigation;
        }
    }
}
