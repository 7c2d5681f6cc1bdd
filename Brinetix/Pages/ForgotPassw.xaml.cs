/*
 * Runs the password-reset popup: it validates the typed e-mail, asks the backend API for the
 * matching user record, and sends that record's username and password to the address over SMTP.
 * The single click handler drives the whole flow, showing a wait indicator and `CustomAlert`
 * popups through `App.Instance`. The SMTP host and port are static fields, shared by every
 * instance of the page.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Brinetix.Class;
using Brinetix.CustomControl;
using Brinetix.PopupPage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brinetix.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForgotPassw : Rg.Plugins.Popup.Pages.PopupPage
	{
        /// <summary>
        /// Holds the latest API reply; the handler sets it and then reads the mail fields from its
        /// `Data`.
        /// </summary>
        ApiResponse<ModelUsers> resultUsersModel;

        //Smtp sunucusu (adres, port)
        public static string SmtpHost = "smtp.gmail.com";
        /// <summary>
        /// Port 587 is used together with `EnableSsl` below.
        /// </summary>
        public static int SmtpPort = 587;
		
		public ForgotPassw ()
		{
			InitializeComponent ();
		}

        void btnClose_Tapped(object sender, System.EventArgs e)
        {
            App.Instance.ClosePopup(this);
        }

        async void BtnForgotPass_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Showing the wait indicator before validation means every exit, the early returns
                // included, passes through `finally`, which hides it.
                App.Instance.ShowWait();

                var email = entForgot.Text;

                if (!string.IsNullOrEmpty(email) &&
                    !Regex.IsMatch(email,
                        @"^([\w-\.]+([\+]?[\w-\.]+)?)\@([\da-zA-Z-]+\.){1,}[\da-zA-Z-]{2,3}$"))
                {
                    App.Instance.ShowPopup(new CustomAlert(AlertType.Warning, "Lütfen geçerli bir mail adresi giriniz."));
                    return;
                }
                else if(string.IsNullOrEmpty(email))
                    {
                        App.Instance.ShowPopup(new CustomAlert(AlertType.Warning, "Lütfen mail adresinizi giriniz."));
                        return;
                    }
                    else {
                        // Mail is sent only when `Success` is true; otherwise the handler ends
                        // with no alert.
                        resultUsersModel = await Api.ForgotPass(new ModelUsers {email = email});
                        if (resultUsersModel.Success)
                        {
                            //GMAİL SMTP SERVER ÜZERİNDEN MAİL GÖNDERME
                            MailMessage Ileti = new MailMessage();
                            SmtpClient client = new SmtpClient(SmtpHost);

                            // Both sender and recipient come from the API's `Data`, not from the
                            // typed text.
                            Ileti.From = new MailAddress(resultUsersModel.Data.email);
                            Ileti.To.Add(resultUsersModel.Data.email);

                            Ileti.Subject = "Fashion POP TV uygulaması şifre sıfırlama işlemi.";
                            Ileti.Body = "Kullanıcı adın : " + resultUsersModel.Data.username + " Şifren : " +
                                         resultUsersModel.Data.password;

                            client.Port = SmtpPort;
                            client.Host = SmtpHost;
                            client.EnableSsl = true;

                            client.UseDefaultCredentials = false;
                            client.Credentials = new NetworkCredential("sender@mail.example", "<SMTP_PASSWORD>");
                            // The `using` blocks dispose the client and message after the send
                            // finishes.
                            using (client)
                            using (Ileti)
                                await client.SendMailAsync(Ileti);
                            App.Instance.ShowPopup(new CustomAlert(AlertType.Warning, "Başarılı ! Şifreniz mail adresinize gönderildi."));


                        }
                    }
            }
            catch (SmtpException)
            {
                // Only SMTP failures get this alert.
                App.Instance.ShowPopup(new CustomAlert(AlertType.Error, "Mail gönderilemedi, lütfen tekrar deneyiniz."));
            }
            finally
            {
                // The delay keeps the indicator visible briefly before it is hidden.
                await Task.Delay(App.DefaultTaskDelay);
                App.Instance.HideWait();
            }
        }
    }
}
