/*
 * Keeps the remembered username and password in the settings plugin's store under the keys
 * Username and Password, so they outlive the app's process. A key that was never set reads back as
 * an empty string.
 */
using Plugin.Settings;

namespace Brinetix.Class
{
    //-----------------------------------------------------------------------------------------
    // "Beni Hatırla": kullanıcı adı ve şifre cihazın ayarlarında saklanır.
    //-----------------------------------------------------------------------------------------
    public static class Remember
    {
        private const string UsernameKey = "Username";
        private const string PasswordKey = "Password";

        public static string Username
        {
            get { return CrossSettings.Current.GetValueOrDefault(UsernameKey, string.Empty); }
            set { CrossSettings.Current.AddOrUpdateValue(UsernameKey, value); }
        }

        public static string Password
        {
            get { return CrossSettings.Current.GetValueOrDefault(PasswordKey, string.Empty); }
            set { CrossSettings.Current.AddOrUpdateValue(PasswordKey, value); }
        }

        /// <summary>
        /// Empties the whole settings store, so every other key kept there is lost too, not only
        /// these two.
        /// </summary>
        public static void ClearEverything()
        {
            CrossSettings.Current.Clear();
        }
    }
}
