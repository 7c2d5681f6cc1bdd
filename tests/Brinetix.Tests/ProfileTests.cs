/*
 * Tests the Profile page, which is opened from MainPage's imgProfile. It checks that the page is
 * filled from the user AddUser created, that its masks format the values, that Güncelle stores
 * edits on the backend, and that invalid input is warned about. LogInAndOpenProfile performs the
 * shared setup and returns the username, whose password is the username followed by "-sifre".
 * Validation cases are run one after another on the same page, and the alert is closed with
 * imgClose before each new attempt.
 */
using System;
using System.Linq;
using Brinetix.Pages;
using Brinetix.PopupPage;
using Droid;
using Xunit;

namespace Brinetix.Tests
{
    public class ProfileTests
    {
        private static string LogInAndOpenProfile()
        {
            TestPhone.Start();
            string username = TestPhone.AddUser();
            TestPhone.LogIn(username);
            TestPhone.Tap("imgProfile");
            return username;
        }

        [Fact]
        public void Profile_OpensFilledFromTheUserAndStaysOneOnTheStack()
        {
            LogInAndOpenProfile();

            string screen = Screen.Render();
            // These values come from AddUser. The phone 5551234567 is shown masked as "555 123 45
            // 67", and the birthday 7 March 1990 is shown day first as "07.03.1990".
            Assert.Contains("entry entName: \"Ali\"", screen);
            Assert.Contains("entry entSurname: \"Veli\"", screen);
            Assert.Contains("entry entPhone: \"555 123 45 67\"", screen);
            Assert.Contains("entry entBirthday: \"07.03.1990\"", screen);

            // Tapping imgProfile while Profile is already open pushes no second Profile.
            TestPhone.Tap("imgProfile");
            Assert.Equal(new[] { typeof(Login), typeof(MainPage), typeof(Profile) }, TestPhone.Stack());
        }

        [Fact]
        public void ProfileUpdate_StoresTheNewValuesOnTheBackendAndOpensMainPage()
        {
            string username = LogInAndOpenProfile();
            TestPhone.Type("entName", "Mehmet");
            // The phone is typed without spaces. The backend stores only the digits, while the
            // entry shows the masked form when the page is reopened.
            TestPhone.Type("entPhone", "5320001122");
            // The digits are read as day 01, month 02 and year 1985, which gives 1 February 1985
            // on the backend.
            TestPhone.Type("entBirthday", "01021985");

            Assert.Contains("label: Profil başarıyla güncellendi.", TestPhone.Tap("Güncelle"));

            var user = TestPhone.Backend.Users.Single(u => (string)u["username"] == username);
            Assert.Equal("Mehmet", (string)user["name"]);
            Assert.Equal("5320001122", (string)user["phone"]);
            Assert.Equal(new DateTime(1985, 2, 1), (DateTime)user["birthday"]);
            // A successful update leaves MainPage on top. The success alert is then closed before
            // the profile is reopened.
            Assert.Equal(typeof(MainPage), TestPhone.Stack().Last());

            TestPhone.Tap("imgClose");
            string screen = TestPhone.Tap("imgProfile");
            Assert.Contains("entry entName: \"Mehmet\"", screen);
            Assert.Contains("entry entPhone: \"532 000 11 22\"", screen);
            Assert.Contains("entry entBirthday: \"01.02.1985\"", screen);
        }

        [Fact]
        public void ProfileUpdate_WarnsOnAnEmptiedNameDifferentPasswordsOrABadBirthdayAndKeepsTheBackend()
        {
            string username = LogInAndOpenProfile();
            // Three faults are entered at once. The alert lists them in a fixed order: password
            // mismatch, missing name, then birthday.
            TestPhone.Type("entName", "");
            TestPhone.Type("entPasswordCheck", "baska");
            // "0703" has no year part, so only the year warning is given for it.
            TestPhone.Type("entBirthday", "0703");

            string screen = TestPhone.Tap("Güncelle");

            Assert.IsType<CustomAlert>(Screen.Top);
            Assert.Contains("label: Şifreler aynı olmalı\n  Lütfen isminizi giriniz\n  Lütfen geçerli bir doğum tarihi giriniz (yıl)", screen);

            TestPhone.Tap("imgClose");
            // In "32131999", day 32 and month 13 are each out of range and each warned about,
            // while the year 1999 passes, so no year warning appears.
            TestPhone.Type("entBirthday", "32131999");
            screen = TestPhone.Tap("Güncelle");
            Assert.Contains("Lütfen geçerli bir doğum tarihi giriniz (gün)\n  Lütfen geçerli bir doğum tarihi giriniz (ay)", screen);
            Assert.DoesNotContain("(yıl)", screen);
            TestPhone.Tap("imgClose");
            // A date typed with dashes is rejected with the year warning.
            TestPhone.Type("entBirthday", "07-03-1990");
            Assert.Contains("Lütfen geçerli bir doğum tarihi giriniz (yıl)", TestPhone.Tap("Güncelle"));
            TestPhone.Tap("imgClose");
            TestPhone.Type("entName", "Ali");
            TestPhone.Type("entPasswordCheck", username + "-sifre");
            // With the name and password check corrected, only the date is wrong. Day 31 and month
            // 02 are each in range, but 31 February does not exist.
            TestPhone.Type("entBirthday", "31021990");
            // The trailing newline in the expected text proves the plain warning has no part named
            // after it in parentheses.
            Assert.Contains("label: Lütfen geçerli bir doğum tarihi giriniz\n", TestPhone.Tap("Güncelle"));
            // The name is still Ali on the backend, so none of the rejected updates were stored.
            Assert.Equal("Ali", (string)TestPhone.Backend.Users.Single(u => (string)u["username"] == username)["name"]);
        }
    }
}
