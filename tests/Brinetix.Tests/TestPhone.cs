using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Backend;
using Brinetix.Class;
using Droid;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brinetix.Tests
{
    /// <summary>Starts the app on the phone stand-in, as the start program does, against a backend of its own.</summary>
    public static class TestPhone
    {
        private static int _users;

        static TestPhone()
        {
            Environment.SetEnvironmentVariable("PLUGIN_SETTINGS_FILE", Path.Combine(Path.GetTempPath(), "brinetix-tests-" + Environment.ProcessId, "settings"));
            Backend = new BackendServer(FreePort());
            Backend.Start();
            Api.URL = Backend.Url;
        }

        public static BackendServer Backend { get; }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A new start of the app; unless kept, the remembered login is cleared first.</summary>
        public static App Start(bool keepRemembered = false)
        {
            if (!keepRemembered)
                Remember.ClearEverything();
            var app = Phone.Start();
            Screen.WaitIdle();
            return app;
        }

        public static string Tap(string target)
        {
            Screen.Tap(target);
            Screen.WaitIdle();
            return Screen.Render();
        }

        public static void Type(string name, string text) => Screen.Type(name, text);

        /// <summary>Adds a user on the backend through userAdd; the password is the username + "-sifre".</summary>
        public static string AddUser()
        {
            string username = "kullanici" + ++_users;
            var user = new ModelUsers
            {
                username = username, password = username + "-sifre", email = username + "@ornek.com",
                phone = "5551234567", name = "Ali", surname = "Veli", birthday = new DateTime(1990, 3, 7)
            };
            using var client = new HttpClient();
            var answer = client.PostAsync(Backend.Url + "userAdd", new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json")).Result;
            Assert.True(answer.IsSuccessStatusCode);
            return username;
        }

        /// <summary>Types the user's login on Login and taps "Giriş Yap".</summary>
        public static string LogIn(string username, string password = null)
        {
            Type("entUserName", username);
            Type("entPassword", password ?? username + "-sifre");
            return Tap("Giriş Yap");
        }

        public static Type[] Stack() => Phone.Main.Invoke(() => App.Instance.BaseNavigation.NavigationStack.Select(p => p.GetType()).ToArray());
    }
}
