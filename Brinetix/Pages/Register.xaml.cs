/*
 * Runs a two-step registration popup: step one validates name, surname, phone and a "dd-MM-yyyy"
 * birthday, then hides its panel and shows the second. Step two validates username, password,
 * confirmation and email. It then builds a ModelUsers from both steps and asks Api.RegisterControl
 * whether the username or email is taken. If not, it adds the user, stores the credentials in
 * Remember, closes the popup and opens Login. The step-one values live in private fields, so
 * registering relies on BtnContinue having passed first.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Brinetix.Class;
using Brinetix.CustomControl;
using Brinetix.PopupPage;

namespace Brinetix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register
    {
        /// <summary>
        /// Opens on step one, with the second panel and back icon hidden; only a successful
        /// BtnContinue shows them.
        /// </summary>
        public Register()
        {
            InitializeComponent();
            registerTwo.IsVisible = false;
            iconBack.IsVisible = false;
        }

        private void btnClose_Tapped(object sender, EventArgs e)
        {
            App.Instance.ClosePopup(this);
        }

        /// <summary>
        /// Goes back to step one after the icon spin. The entries keep their text, and the fields
        /// keep the step-one values until Continue runs again.
        /// </summary>
        private async void btnBackButton(object sender, EventArgs e)
        {
            await RotateImage(iconBack);
            iconBack.IsVisible = false;
            registerTwo.IsVisible = false;
            registerOne.IsVisible = true;
        }

        /// <summary>
        /// These fields carry values between the two handlers: BtnRegister reads the name, surname,
        /// phone and birthday saved here by BtnContinue. sWarning gathers one line per failed check
        /// and is reset to null at the start of each handler.
        /// </summary>
        private string sname;
        private string ssurname;
        private string sphone;
        private string sbirthday;
        private string susername;
        private string spassword;
        private string spasswordCheck;
        private string semail;
        private string sWarning;

        private async void BtnContinue_OnClicked(object sender, EventArgs e)
        {
            try
            {
                App.Instance.ShowWait();
                // Boş Mesajları Yanımıza alıyor
                sWarning = null;

                //Boş olup olmadığını anlamak için yanımıza alıyoruz
                sname = entName.Text;
                ssurname = entSurname.Text;
                // Spaces are stripped, so "555 123 45 67" is stored as "5551234567"; an untouched
                // entry stays null through the ?. operator.
                sphone = entPhone.Text?.Replace(" ", string.Empty);
                sbirthday = entBirthday.Text;

                // Kontroller
                if (sname == null) { sWarning += "Lütfen isminizi giriniz" + Environment.NewLine; }
                if (ssurname == null) { sWarning += "Lütfen soyisminizi giriniz" + Environment.NewLine; }
                if (sphone == null) { sWarning += "Lütfen telefon numaranızı giriniz" + Environment.NewLine; }
                if (sbirthday == null) { sWarning += "Lütfen doğum tarihini giriniz" + Environment.NewLine; }

                // Doğum tarihini kontrol etmek için
                string sday = null;
                string smonth = null;
                string syear = null;
                // Slices by position, assuming separators at indexes 2 and 5: "07-03-1990" gives
                // "07", "03" and "1990". The length guard keeps Substring from throwing on shorter
                // text.
                if (sbirthday != null && sbirthday.Length >= 10)
                {
                    sday = sbirthday.Substring(0, 2);
                    smonth = sbirthday.Substring(3, 2);
                    syear = sbirthday.Substring(6, 4);
                }

                // A missing or non-numeric part (a date typed as "07.03.1990") is read as 0 and warned
                // of; a short or empty date passes the day and month checks but always fails the year check.
                int.TryParse(sday, out int iday);
                int.TryParse(smonth, out int imonth);
                int.TryParse(syear, out int iyear);
                if (iday < 0 || iday > 31) { sWarning += "Lütfen geçerli bir doğum tarihi giriniz (gün)" + Environment.NewLine; }
                if (imonth < 0 || imonth > 12) { sWarning += "Lütfen geçerli bir doğum tarihi giriniz (ay)" + Environment.NewLine; }
                if (iyear < 1950 || iyear > 2015) { sWarning += "Lütfen geçerli bir doğum tarihi giriniz (yıl)" + Environment.NewLine; }
                // Parts that pass the checks above but make no date (00-05-1990, 31-02-1990).
                if (!DateTime.TryParseExact(sbirthday, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _) && string.IsNullOrEmpty(sWarning)) { sWarning += "Lütfen geçerli bir doğum tarihi giriniz" + Environment.NewLine; }

                //Eğer bir girilişte hata olursa
                if (!string.IsNullOrEmpty(sWarning))
                {
                    // Cuts the last character of the final newline so the alert text does not end
                    // on an empty line.
                    sWarning = sWarning.Substring(0, sWarning.Length - 1);
                    App.Instance.ShowPopup(new CustomAlert(Class.AlertType.Warning, sWarning));
                }
                else //Bilgileri doğru bir şekilde girdiyse
                {
                    //ilk eranın görünürlüğünü kapatıp ikinci eranın görünürlüğünü aç
                    registerOne.IsVisible = false;
                    registerTwo.IsVisible = true;
                    iconBack.IsVisible = true;
                }

            }
            finally
            {
                // Runs even if a check throws. It keeps the wait indicator up for at least
                // DefaultTaskDelay before hiding it, even when validation fails at once.
                await Task.Delay(App.DefaultTaskDelay);
                App.Instance.HideWait();
            }
        }

        /// <summary>
        /// Spins the image one full turn in 250 ms. Rotation is then reset to 0, so the next
        /// RotateTo(360) call animates again instead of already being at its target.
        /// </summary>
        private async Task RotateImage(Image i)
        {
            if (i == null) return;

            await i.RotateTo(360, 250, Easing.SinInOut);
            i.Rotation = 0;
        }

        private async void BtnRegister_OnClicked(object sender, EventArgs e)
        {
            try
            {
                App.Instance.ShowWait();
                // Boş Mesajları Yanımıza alıyor
                sWarning = null;

                //Boş olup olmadığını anlamak için yanımıza alıyoruz
                susername = entUsername.Text;
                spassword = entPassword.Text;
                spasswordCheck = entPasswordCheck.Text;
                semail = entMail.Text;

                // Kontroller
                if (spassword != spasswordCheck) { sWarning += "Şifreler aynı olmalı" + Environment.NewLine; }
                if (semail == null) { sWarning += "Lütfen mail adresini giriniz" + Environment.NewLine; }
                if (semail != null && !Regex.IsMatch(semail, @"^([\w-\.]+([\+]?[\w-\.]+)?)\@([\da-zA-Z-]+\.){1,}[\da-zA-Z-]{2,3}$")) { sWarning += "Lütfen geçerli bir mail adresi giriniz" + Environment.NewLine; }
                if (susername == null) { sWarning += "Lütfen kullanıcı adını giriniz" + Environment.NewLine; }
                if (spassword == null || spasswordCheck == null) { sWarning += "Lütfen şifreyi giriniz" + Environment.NewLine; }

                //Eğer bir girilişte hata olursa
                if (!string.IsNullOrEmpty(sWarning))
                {
                    // Same trailing-newline trim as in step one.
                    sWarning = sWarning.Substring(0, sWarning.Length - 1);
                    App.Instance.ShowPopup(new CustomAlert(Class.AlertType.Warning, sWarning));
                }
                else //Bilgileri doğru bir şekilde girdiyse
                {
                    //kullanıcı adı ve eposta daha önceden alınmamış veri tabanında uygun bir kayıt oluşturma
                    ModelUsers reqModel = new ModelUsers();
                    reqModel.name = sname;
                    reqModel.surname = ssurname;
                    reqModel.phone = sphone;
                    // Step one checked this text; it is read as day-month-year whatever the culture.
                    reqModel.birthday = DateTime.ParseExact(sbirthday, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    reqModel.username = susername;
                    reqModel.password = spassword;
                    reqModel.email = semail;
                    // A true result means the username or email is already registered; in that
                    // case no user is added.
                    if (await Api.RegisterControl(reqModel))
                    {
                        App.Instance.ShowPopup(new CustomAlert(Class.AlertType.Warning, "Bu kullanıcı adı veya e mail ile daha önce kayıt yapılmış"));
                    }
                    else
                    {
                        //Kullanıcı ekleme işlemi
                        if (await Api.userAdd(reqModel))
                        {
                            //Kullanıcı adı ve şifre hatırlatmasını kaydetme
                            Remember.Username = reqModel.username;
                            Remember.Password = reqModel.password;
                            //Bu sayfayı kapat ve login sayfasına yönlendir
                            App.Instance.ClosePopup(this);
                            App.Instance.Navigate(new Login());
                        }
                        else
                        {
                            //Hata
                            App.Instance.ShowPopup(new CustomAlert(Class.AlertType.Warning, "Kayıt başarısız lütfen tekrar deneyiniz"));
                        }
                    }
                }
            }
            finally
            {
                // Same minimum wait as in BtnContinue. Because it sits in finally, it also runs
                // when an Api call throws, so the indicator is still hidden.
                await Task.Delay(App.DefaultTaskDelay);
                App.Instance.HideWait();
            }
        }
    }
}
