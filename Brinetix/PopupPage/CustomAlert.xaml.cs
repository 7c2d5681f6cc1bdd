/*
 * Popup that shows a message under a title picked from its AlertType. Warning, error and success
 * each get their own Turkish title, and any other value gets the information title. Tapping the
 * close control hands this popup to App.Instance.ClosePopup.
 */
using System;
using Xamarin.Forms.Xaml;
using Brinetix.Class;

namespace Brinetix.PopupPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomAlert : Rg.Plugins.Popup.Pages.PopupPage
    {
        public CustomAlert(AlertType type, string message)
        {
            InitializeComponent();
            switch (type)
            {
                case AlertType.Warning: lblTitle.Text = "Uyarı"; break;
                case AlertType.Error: lblTitle.Text = "Hata"; break;
                case AlertType.Success: lblTitle.Text = "Başarılı"; break;
                default: lblTitle.Text = "Bilgi"; break;
            }
            lblMessage.Text = message;
        }

        void btnClose_Tapped(object sender, EventArgs e)
        {
            App.Instance.ClosePopup(this);
        }
    }
}
