/*
 * Tests the two-step registration popup opened from "Kayıt Ol". Step one collects name, surname,
 * phone and birthday and is gated by btnContinue. Step two collects username, password twice and
 * mail and is submitted with btnRegister. StepOne and StepTwo type the fields, and StepTwo returns
 * the screen rendered after registering so callers can check the alert text. A successful
 * registration stores the user on the backend, closes the popup, remembers the username and leaves
 * Login filled in.
 */
using System;
using System.Globalization;
using System.Linq;
using Brinetix.Class;
using Brinetix.Pages;
using Brinetix.PopupPage;
using Droid;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace Brinetix.Tests
{
    public class RegisterTests
    {
        private static void StepOne(string name, string surname, string phone, string birthday)
        {
            TestPhone.Type("entName", name);
            TestPhone.Type("entSurname", surname);
            TestPhone.Type("entPhone", phone);
            TestPhone.Type("entBirthday", birthday);
        }

        private static string StepTwo(string username, string password, string passwordCheck, string mail)
        {
            TestPhone.Type("entUsername", username);
            TestPhone.Type("entPassword", password);
            TestPhone.Type("entPasswordCheck", passwordCheck);
            TestPhone.Type("entMail", mail);
            // TestPhone.Tap waits for idle, so the returned text shows the alert or page that the
            // registration led to.
            return TestPhone.Tap("btnRegister");
        }

        [Fact]
        public void Register_AddsTheUserRemembersItAndOpensLoginFilledIn()
        {
            TestPhone.Start();
            TestPhone.Tap("Kayıt Ol");
            StepOne("Ayşe", "Yılmaz", "5559876543", "07031990");
            TestPhone.Tap("btnContinue");

            // A phone set to a month-first culture still reads the birthday as day-month-year.
            Phone.Main.Invoke(() => CultureInfo.CurrentCulture = new CultureInfo("en-US"));
            // The culture is changed through Phone.Main.Invoke so it is set on the same thread
            // that handles the taps. The finally block restores tr-TR even if registration throws,
            // so later tests, which run one at a time, do not inherit en-US.
            try { StepTwo("ayse", "gizli", "gizli", "ayse@ornek.com"); }
            finally { Phone.Main.Invoke(() => CultureInfo.CurrentCulture = new CultureInfo("tr-TR")); }

            Assert.Empty(PopupNavigation.Instance.PopupStack);
            var user = TestPhone.Backend.Users.Single(u => (string)u["username"] == "ayse");
            Assert.Equal("5559876543", (string)user["phone"]);
            // "07031990" is stored as 7 March, not 3 July, even though en-US was active while
            // registering.
            Assert.Equal(new DateTime(1990, 3, 7), (DateTime)user["birthday"]);
            Assert.Equal("ayse", Remember.Username);
            // The new username is both remembered and shown in Login's username entry.
            Assert.Contains("entry entUserName: \"ayse\"", Screen.Render());
            TestPhone.Tap("Giriş Yap");
            // The tap logs in without anything being typed, which shows the password entry was
            // filled as well.
            Assert.IsType<MainPage>(Screen.Top);
        }

        [Fact]
        public void Register_WarnsOnEachStepAndOnATakenUsername()
        {
            TestPhone.Start();
            string taken = TestPhone.AddUser();
            TestPhone.Tap("Kayıt Ol");

            // With every field empty, all five warnings appear in this order. An empty birthday
            // gives both the missing-birthday warning and the year warning.
            string warning = TestPhone.Tap("btnContinue");
            Assert.Contains("Lütfen isminizi giriniz\n  Lütfen soyisminizi giriniz\n  Lütfen telefon numaranızı giriniz\n  Lütfen doğum tarihini giriniz\n  Lütfen geçerli bir doğum tarihi giriniz (yıl)", warning);
            TestPhone.Tap("imgClose");
            // The name, surname and phone are valid here, so only the year warning is left for
            // "01-01-1949".
            StepOne("Ali", "Veli", "5551112233", "01-01-1949");
            Assert.Contains("label: Lütfen geçerli bir doğum tarihi giriniz (yıl)", TestPhone.Tap("btnContinue"));
            TestPhone.Tap("imgClose");
            // An emptied phone is warned of again, and a date typed with dots warned of, not a crash.
            TestPhone.Type("entPhone", "");
            TestPhone.Type("entBirthday", "07.03.1990");
            Assert.Contains("label: Lütfen telefon numaranızı giriniz\n  Lütfen geçerli bir doğum tarihi giriniz (yıl)", TestPhone.Tap("btnContinue"));
            TestPhone.Tap("imgClose");
            TestPhone.Type("entPhone", "5551112233");
            TestPhone.Type("entBirthday", "31021990");
            // 31 February passes each part check but is not a real date, so the plain warning
            // appears with nothing after it.
            Assert.Contains("label: Lütfen geçerli bir doğum tarihi giriniz\n", TestPhone.Tap("btnContinue"));
            TestPhone.Tap("imgClose");
            TestPhone.Type("entBirthday", "01012000");
            // A valid step one moves on to step two, whose username entry is now rendered.
            Assert.Contains("entry entUsername", TestPhone.Tap("btnContinue"));

            // Going back keeps the phone already typed, shown masked. Step one itself has no back
            // icon.
            string stepOne = TestPhone.Tap("iconBack");
            Assert.Contains("entry entPhone: \"555 111 22 33\"", stepOne);
            Assert.DoesNotContain("iconBack", stepOne);
            TestPhone.Tap("btnContinue");

            Assert.Contains("label: Şifreler aynı olmalı", StepTwo("yeni", "a", "b", "yeni@ornek.com"));
            TestPhone.Tap("imgClose");
            // A mail address without a dot after the domain name is rejected.
            Assert.Contains("label: Lütfen geçerli bir mail adresi giriniz", StepTwo("yeni", "a", "a", "yeni@ornek"));
            TestPhone.Tap("imgClose");
            // The taken username is refused by the registration itself, after both local checks
            // have passed.
            Assert.Contains("label: Bu kullanıcı adı veya e mail ile daha önce kayıt yapılmış", StepTwo(taken, "a", "a", "yeni@ornek.com"));
            TestPhone.Tap("imgClose");
            // None of the three rejected attempts added the new mail to the backend.
            Assert.DoesNotContain(TestPhone.Backend.Users, u => (string)u["email"] == "yeni@ornek.com");

            // The popup's close icon dismisses registration, leaving no popup open.
            TestPhone.Tap("icon_close.png");
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }
    }
}
