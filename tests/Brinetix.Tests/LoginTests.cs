/*
 * Drives the login screen end to end through the TestPhone helpers. Each test starts a fresh app,
 * adds a backend user when it needs one, and then taps and types. It checks the rendered screen
 * text, the popup stack, the navigation stack and the Remember store. TestPhone.Start clears the
 * remembered login unless keepRemembered is passed, and the remember test uses that to imitate
 * restarting the phone. Users come from AddUser, so each password is the username followed by
 * "-sifre".
 */
using System.Linq;
using Brinetix.Class;
using Brinetix.PopupPage;
using Droid;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace Brinetix.Tests
{
    public class LoginTests
    {
        [Fact]
        public void Start_OpensOnLoginWithItsEntriesAndButtons()
        {
            TestPhone.Start();

            // A fresh start with nothing remembered lands on Login, and Login is the root of the
            // navigation stack.
            Assert.IsType<Login>(Screen.Top);
            string screen = Screen.Render();
            foreach (var line in new[] { "entry entUserName", "entry entPassword", "label: Beni Hatırla", "button: Giriş Yap", "label: Kayıt Ol (tap)", "label: Şifremi Unuttum (tap)" })
                Assert.Contains(line, screen);
        }

        [Fact]
        public void Login_EmptyFields_WarnWhileWaitShowsThenTheAlertCloses()
        {
            TestPhone.Start();

            // Screen.Tap is used instead of TestPhone.Tap because it does not wait for idle, so
            // the Wait popup can still be seen before the login attempt finishes.
            Screen.Tap("Giriş Yap");
            Assert.Contains(PopupNavigation.Instance.PopupStack, p => p is Wait);
            // Once the attempt settles, the warning alert has taken Wait's place at the top.
            Screen.WaitIdle();
            Assert.IsType<CustomAlert>(Screen.Top);
            Assert.Contains("label: Uyarı", Screen.Render());
            // Both missing-field warnings share one label, joined by a newline and a two-space
            // indent in the rendered text.
            Assert.Contains("Kullanıcı adı girilmeli\n  Şifre girilmeli", Screen.Render());

            // TestPhone.Tap waits for idle after closing the alert, so the checks below see the
            // final popup stack.
            TestPhone.Tap("imgClose");
            // Closing the alert must empty the whole popup stack, which shows that the Wait popup
            // was also removed.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.IsType<Login>(Screen.Top);
        }

        [Fact]
        public void Login_WrongPassword_Warns()
        {
            TestPhone.Start();
            string username = TestPhone.AddUser();

            // LogIn returns the screen rendered after the tap, so the alert text is read from its
            // result.
            Assert.Contains("Kullanıcı adı veya şifre yanlış.", TestPhone.LogIn(username, "yanlis"));
            // A failed login pushes no page, so Login stays alone on the stack.
            Assert.Equal(new[] { typeof(Login) }, TestPhone.Stack());
        }

        [Fact]
        public void Login_RightPassword_OpensMainPageWithTheBackendsUser()
        {
            var app = TestPhone.Start();
            string username = TestPhone.AddUser();

            TestPhone.LogIn(username);

            Assert.IsType<MainPage>(Screen.Top);
            // Every field checked here matches what AddUser posted, which shows the model is
            // filled from the backend's answer.
            Assert.Equal(username, app.usersModel.username);
            Assert.Equal(username + "@ornek.com", app.usersModel.email);
            Assert.Equal(new System.DateTime(1990, 3, 7), app.usersModel.birthday);
            Assert.True(app.IsLoggedIn);
            // Start cleared the store and chkRemember was never tapped, so nothing is remembered
            // after this login.
            Assert.Equal("", Remember.Username);
        }

        [Fact]
        public void RememberMe_TogglesAndFillsTheLoginOnTheNextStart()
        {
            TestPhone.Start();
            string username = TestPhone.AddUser();

            // Each tap flips the checkbox image. Two taps bring it back to off, and the third tap
            // below leaves it on for the login.
            Assert.Contains("image imgRemember: checkbox_on.png", TestPhone.Tap("chkRemember"));
            Assert.Contains("image imgRemember: checkbox_off.png", TestPhone.Tap("chkRemember"));
            TestPhone.Tap("chkRemember");
            TestPhone.LogIn(username);

            // keepRemembered skips ClearEverything, so the saved username and password fill the
            // entries on this start.
            TestPhone.Start(keepRemembered: true);
            string screen = Screen.Render();
            Assert.Contains("entry entUserName: \"" + username + "\"", screen);
            Assert.Contains("entry entPassword: \"" + username + "-sifre\"", screen);
            Assert.Contains("image imgRemember: checkbox_on.png", screen);
            // Logging in again from the filled entries, with the box still on, must keep the login
            // stored for the next start.
            TestPhone.Tap("Giriş Yap");

            TestPhone.Start(keepRemembered: true);
            Assert.Contains("entry entUserName: \"" + username + "\"", Screen.Render());
        }

        [Fact]
        public void LogOut_ClearsTheRememberedLoginAndReturnsToTheRootLogin()
        {
            TestPhone.Start();
            string username = TestPhone.AddUser();
            TestPhone.Tap("chkRemember");
            TestPhone.LogIn(username);
            // The logout button is on the Profile page, which is reached from MainPage.
            TestPhone.Tap("imgProfile");

            TestPhone.Tap("Çıkış Yap");

            // Logout returns to the root Login, with every page above it removed from the stack.
            Assert.Equal(new[] { typeof(Login) }, TestPhone.Stack());
            Assert.Equal("", Remember.Username);
            Assert.Equal("", Remember.Password);
        }
    }
}
