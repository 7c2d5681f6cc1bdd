/*
 * Popup page whose constructor only builds its layout from the compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace Brinetix.PopupPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Wait : Rg.Plugins.Popup.Pages.PopupPage
    {
        public Wait()
        {
            // Creates the XAML-defined content for this popup.
            InitializeComponent();
        }

    }
}
