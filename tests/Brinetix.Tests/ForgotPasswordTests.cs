using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Brinetix.Pages;
using Droid;
using Xunit;

namespace Brinetix.Tests
{
    public class ForgotPasswordTests
    {
        /// <summary>
        /// Types the address into entForgot and taps the Kontrol Et button. It returns whatever
        /// TestPhone.Tap gives back, which the tests search for the expected label line.
        /// </summary>
        private static string Ask(string email)
        {
            TestPhone.Type("entForgot", email);
            return TestPhone.Tap("Kontrol Et");
        }

        [Fact]
        public void ForgotPassword_MailsTheUsernameAndPasswordThroughTheSmtpServer()
        {
            string dir = Path.Combine(Path.GetTempPath(), "brinetix-mail-" + Guid.NewGuid().ToString("N"));
            int port = TestPhone.FreePort();
            string root = AppContext.BaseDirectory;
            // Walks up through the parent folders of the test's output folder until it finds the
            // one that holds stubs/mail-server.sh.
            while (!File.Exists(Path.Combine(root, "stubs", "mail-server.sh")))
                root = Path.GetDirectoryName(root);
            using var server = Process.Start("bash", new[] { Path.Combine(root, "stubs", "mail-server.sh"), port.ToString(), dir });
            try
            {
                // Polls for up to 100 tries of 100 ms each, about 10 seconds, until the port
                // accepts a TCP connection. If the server never listens, the test still goes on,
                // and the certificate load or the send below fails.
                for (int i = 0; i < 100 && !Listening(port); i++)
                    Thread.Sleep(100);
                // The script writes cert.pem into dir. The callback accepts a certificate that
                // passes normal checks, or one whose hash equals this file's.
                // ServicePointManager's callback is process-wide, which is why the finally block
                // resets it to null.
                var certificate = X509CertificateLoader.LoadCertificateFromFile(Path.Combine(dir, "cert.pem"));
                ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, errors) =>
                    errors == SslPolicyErrors.None || cert.GetCertHashString() == certificate.GetCertHashString();
                ForgotPassw.SmtpHost = "127.0.0.1";
                ForgotPassw.SmtpPort = port;
                TestPhone.Start();
                string username = TestPhone.AddUser();
                TestPhone.Tap("Şifremi Unuttum");

                // The address is the username plus @ornek.com, so the user added above must have
                // been stored with that email.
                Assert.Contains("label: Başarılı ! Şifreniz mail adresinize gönderildi.", Ask(username + "@ornek.com"));

                // Single() makes the test fail unless exactly one file landed in box/new. CRLF is
                // turned into LF so the split below can find the blank line between headers and
                // body.
                string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "box", "new")).Single()).Replace("\r\n", "\n");
                Assert.Contains("To: " + username + "@ornek.com", mail);
                // The body after the first blank line is read as base64 of UTF-8 text. The
                // expected password, username plus -sifre, is the one AddUser registered.
                string body = Encoding.UTF8.GetString(Convert.FromBase64String(mail.Split("\n\n", 2)[1].Trim()));
                Assert.Equal("Kullanıcı adın : " + username + " Şifren : " + username + "-sifre", body);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
                server.Kill();
            }
        }

        private static bool Listening(int port)
        {
            try { using var client = new TcpClient("127.0.0.1", port); return true; }
            catch (SocketException) { return false; }
        }

        [Fact]
        public void ForgotPassword_WarnsOnAnEmptyAnInvalidAndAnUnknownMailAndOnAnUnreachableMailServer()
        {
            TestPhone.Start();
            string username = TestPhone.AddUser();
            TestPhone.Tap("Şifremi Unuttum");

            // With nothing typed, the page warns before any lookup. Each warning popup is closed
            // with imgClose so that the next tap reaches the page again.
            Assert.Contains("label: Lütfen mail adresinizi giriniz.", TestPhone.Tap("Kontrol Et"));
            TestPhone.Tap("imgClose");
            Assert.Contains("label: Lütfen geçerli bir mail adresi giriniz.", Ask("ali@"));
            TestPhone.Tap("imgClose");
            Assert.Contains("label: Bu mail adresine kayıtlı kullanıcı bulunamadı.", Ask("kimse@ornek.com"));
            TestPhone.Tap("imgClose");
            // FreePort gives a port that nothing listens on, so the connection fails and the page
            // shows its send-failure warning instead of the success text.
            ForgotPassw.SmtpHost = "127.0.0.1";
            ForgotPassw.SmtpPort = TestPhone.FreePort();
            Assert.Contains("label: Mail gönderilemedi, lütfen tekrar deneyiniz.", Ask(username + "@ornek.com"));
        }
    }
}
