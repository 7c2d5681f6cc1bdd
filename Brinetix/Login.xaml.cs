/*
 * Drives the login screen: it pre-fills the credential fields from the stored Remember values and
 * checks entered credentials through Api.LoginCheck. On success it opens MainPage, and on failure
 * it shows a warning popup. A tap on the remember checkbox flips the _remember flag and its image
 * together, and that flag decides whether the credentials are saved or cleared after a successful
 * login. Register and forgot-password taps open popups, with the wait indicator shown around each
 * call.
 */
using System;
using System.Threading.Tasks;
using Brinetix.Class;
using Brinetix.Model;
using Brinetix.PopupPage;
using Brinetix.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brinetix
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        /// <summary>
        /// Keeps the checkbox state, which only the image shows. The tap handler and InitPage set
        /// it, and BtnLogin_OnClicked reads it after a successful login.
        /// </summary>
        private bool _remember;
        
        public Login()
        {
            InitializeComponent();
            
            var gestureCheckRemember = new TapGestureRecognizer();
            // Changes the image and the flag in the same branch so that they always agree.
            gestureCheckRemember.Tapped += (sender, e) =>
            {
                if (_remember)
                {
                    imgRemember.Source = "checkbox_off.png";
                    _remember = false;
                }
                else
                {
                    imgRemember.Source = "checkbox_on.png";
                    _remember = true;
                }
                
            };
            chkRemember.GestureRecognizers.Add(gestureCheckRemember);
            
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.Instance.PageChange(this, false);
            // Runs on every appearance, so coming back to this page fills the fields from the
            // stored values again.
            InitPage();
        }

        private void InitPage()
        {
            // With no stored username, the fields and checkbox are left as they are.
            if (string.IsNullOrEmpty(Remember.Username))
                return;

            entUserName.Text = Remember.Username;
            entPassword.Text = Remember.Password;
            imgRemember.Source = "checkbox_on.png";
            _remember = true;
        }

        private void Register_OnTapped(object sender, EventArgs e)
        {
            // The finally block hides the wait indicator even if opening the popup throws.
            try
            {
                App.Instance.ShowWait();
                App.Instance.ShowPopup(new Pages.Register());
            }
            finally
            {
                App.Instance.HideWait();
            }
        }

        private void Forgot_OnTapped(object sender, EventArgs e)
        {
            try
            {
                App.Instance.ShowWait();
                App.Instance.ShowPopup(new ForgotPassw());
            }
            finally
            {
                App.Instance.HideWait();
            }
        }

        private async void BtnLogin_OnClicked(object sender, EventArgs e)
        {
            try
            {
                App.Instance.ShowWait();
                string message = null;
                var user = entUserName.Text;
                var pass = entPassword.Text;
                // Only null is tested here. When both fields are null, both messages are added to
                // the text, one line each.
                if (user == null)
                {
                    message += "Kullanıcı adı girilmeli" + Environment.NewLine;
                }
                if (pass == null)
                {
                    message += "Şifre girilmeli" + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(message))
                {
                    // Removes the last character of the combined text before showing it in the
                    // alert.
                    message = message.Substring(0, message.Length - 1);
                    App.Instance.ShowPopup(new CustomAlert(AlertType.Warning, message));
                    return;
                }
                
                var girisControl = await Api.LoginCheck(new RequestUsersModel
                {
                    username = entUserName.Text,
                    password = entPassword.Text
                });
                if (girisControl)
                {
                   
                    // This step runs only after a successful check. The stored credentials are
                    // saved when the box is ticked and cleared otherwise.
                    if (_remember)
                    {
                        Remember.Username = user;
                        Remember.Password = pass;
                    }
                    else
                    {
                        Remember.Username = null;
                        Remember.Password = null;
                    }
                    App.Instance.IsLoggedIn = true;
                    App.Instance.Navigate(new MainPage());
                }
                else
                {
                    message = "Kullanıcı adı veya şifre yanlış.";
                    App.Instance.ShowPopup(new CustomAlert(AlertType.Warning, message));
                    return;
                }
            }
            finally
            {
                // This delay runs on every exit path, including the early returns for validation
                // and failed login, before the wait indicator is hidden.
                await Task.Delay(App.DefaultTaskDelay);
                App.Instance.HideWait();
            }
        }
    }
}
