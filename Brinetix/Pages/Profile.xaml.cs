/*
 * Shows the signed-in user's profile for editing and saves the changes through Api.UserUpdate. The
 * constructor fills the entries from a user model. The update handler reads them back and builds
 * one combined warning text, and it sends a new ModelUsers only when that text is empty. On
 * success it copies the values into App.Instance.usersModel and goes to the main page, while a
 * wait indicator covers the whole update until a finally block hides it after
 * App.DefaultTaskDelay. The exit handler clears the remembered login and returns to the root page.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Brinetix.Class;
using Brinetix.CustomControl;
using Brinetix.PopupPage;

namespace Brinetix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Profile : BaseContentPage
    {
        private ModelUsers usersModel;
        /// <summary>
        /// Both password boxes get the same stored password, so saving without touching them passes
        /// the match check in BtnUpdate_OnClicked.
        /// </summary>
        public Profile(ModelUsers m)
        {
            InitializeComponent();
            usersModel = m;
            entName.Text = m.name;
            entSurname.Text = m.surname;
            entPhone.Text = m.phone;
            // Formatted as dd.MM.yyyy, the XX.XX.XXXX mask on entBirthday, whose fixed positions
            // BtnUpdate_OnClicked reads.
            entBirthday.Text = m.birthday.ToString("dd.MM.yyyy");
            entPassword.Text = m.password;
            entPasswordCheck.Text = m.password;
        }
        /// <summary>
        /// Binds to the app-wide user model rather than to the model passed to the constructor.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();
            App.Instance.PageChange(this, true);
            BindingContext = App.Instance.usersModel;
        }

        /// <summary>
        /// Every check runs in turn and appends its own line to warnings, so one alert lists all
        /// problems at once. The API is called only when warnings is still null or empty after the
        /// last check.
        /// </summary>
        private async void BtnUpdate_OnClicked(object sender, EventArgs e)
        {
            string name = null;
            string surname = null;
            string phone = null;
            string birthDay = null;
            string password = null;
            string warnings = null;
            string passwordCheck = null;
            try
            {
                // Shown before any field is read; the matching HideWait sits in the finally block
                // so it runs even when validation fails.
                App.Instance.ShowWait();
                name = entName.Text;
                surname = entSurname.Text;
                // Spaces are stripped before the null check and before sending, so "555 12 34" is
                // checked and saved as "5551234".
                phone = entPhone.Text?.Replace(" ", string.Empty);
                birthDay = entBirthday.Text;
                password = entPassword.Text;
                passwordCheck = entPasswordCheck.Text;
               
                
                // Two null boxes compare equal and pass this check.
                if (password != passwordCheck)
                {
                    warnings = warnings + "Şifreler aynı olmalı" + Environment.NewLine;
                }

                // These checks test only for null, and each adds its own warning line.
                if (name == null)
                {
                    warnings = warnings + "Lütfen isminizi giriniz" + Environment.NewLine;
                }

                if (surname == null)
                {
                    warnings = warnings + "Lütfen soyisminizi giriniz" + Environment.NewLine;
                }

                if (phone == null)
                {
                    warnings = warnings + "Lütfen telefon numaranızı giriniz" + Environment.NewLine;
                }

                if (birthDay == null)
                {
                    warnings = warnings + "Lütfen doğum tarihini giriniz" + Environment.NewLine;
                }

                string gun = null;
                string ay = null;
                string yil = null;
                if (birthDay != null && birthDay.Length >= 10)
                {
                    // Fixed offsets follow the XX.XX.XXXX mask: "07.03.1990" gives day "07", month
                    // "03", year "1990". Shorter text leaves all three parts null.
                    gun = birthDay.Substring(0, 2);
                    ay = birthDay.Substring(3, 2);
                    yil = birthDay.Substring(6, 4);
                }

                // A missing or non-numeric part (a date typed as "07-03-1990") is read as 0 and warned
                // of; an empty or short birth date passes the day and month checks and then fails the
                // year range.
                int.TryParse(gun, out int gun2);
                int.TryParse(ay, out int ay2);
                int.TryParse(yil, out int yil2);

                if (gun2 < 0 || gun2 > 31)
                {
                    warnings = warnings + "Lütfen geçerli bir doğum tarihi giriniz (gün)" + Environment.NewLine;
                }

                if (ay2 < 0 || ay2 > 12)
                {
                    warnings = warnings + "Lütfen geçerli bir doğum tarihi giriniz (ay)" + Environment.NewLine;
                }

                // Inclusive bounds: 1950 and 2015 pass, while 1949 and 2016 give the year warning.
                if (yil2 < 1950 || yil2 > 2015)
                {
                    warnings = warnings + "Lütfen geçerli bir doğum tarihi giriniz (yıl)" + Environment.NewLine;
                }

                // Read as day.month.year whatever the device's culture; parts that pass the checks
                // above but make no date (00.05.1990, 31.02.1990) are warned of here.
                if (!DateTime.TryParseExact(birthDay, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var birthDate) && string.IsNullOrEmpty(warnings))
                {
                    warnings = warnings + "Lütfen geçerli bir doğum tarihi giriniz" + Environment.NewLine;
                }

                // Built only when there are no warnings, the only case in which it is sent.
                var updatedUser = !string.IsNullOrEmpty(warnings) ? null : new ModelUsers
                {
                    id = App.Instance.usersModel.id,
                    password = password,
                    phone = phone,
                    name = name,
                    surname = surname,
                    birthday = birthDate
                };

                if (!string.IsNullOrEmpty(warnings))
                {
                    // Removes the last character of the line break appended after the final
                    // warning before the text is shown.
                    warnings = warnings.Substring(0, warnings.Length - 1);
                    App.Instance.ShowPopup(new CustomAlert(AlertType.Warning, warnings));
                }
                else if (await Api.UserUpdate(updatedUser))
                {
                    // The app-wide user keeps the new values, so Profile opened again shows them.
                    App.Instance.usersModel.name = name;
                    App.Instance.usersModel.surname = surname;
                    App.Instance.usersModel.phone = phone;
                    App.Instance.usersModel.password = password;
                    App.Instance.usersModel.birthday = updatedUser.birthday;
                    App.Instance.ShowPopup(new CustomAlert(AlertType.Success, "Profil başarıyla güncellendi."));
                    // Reached only after UserUpdate returns true; a false result leaves the page
                    // open with no popup from this method.
                    App.Instance.GotoMainPage();
                }
            }
            finally
            {
                // Runs after warnings, a failed update and a success alike, so in each case the
                // indicator is hidden after the fixed delay.
                await Task.Delay(App.DefaultTaskDelay);
                App.Instance.HideWait();
            }
        }
        
        /// <summary>
        /// Clears the remembered state, then also sets Username and Password to null before popping
        /// to the root page without animation.
        /// </summary>
        private async void BtnExit_OnClicked(object sender, EventArgs e)
        {
            Remember.ClearEverything();
            Remember.Username = null;
            Remember.Password = null;
            await App.Instance.BaseNavigation.PopToRootAsync(false);
        }
    }
}
