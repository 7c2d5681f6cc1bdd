// Stand-in for the Xam.Plugins.Settings package (not served by NuGet): only the members this
// app calls. Values are kept in a file (PLUGIN_SETTINGS_FILE, else under the user's local
// application data), so they outlive the process as an app's preferences do (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Plugin.Settings
{
    public class CrossSettings
    {
        public static CrossSettings Current { get; } = new CrossSettings();

        private static string FilePath => Environment.GetEnvironmentVariable("PLUGIN_SETTINGS_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Plugin.Settings", "settings");

        public string GetValueOrDefault(string key, string defaultValue)
        {
            return Read().TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>A null value removes the key.</summary>
        public void AddOrUpdateValue(string key, string value)
        {
            var values = Read();
            if (value == null)
                values.Remove(key);
            else
                values[key] = value;
            Write(values);
        }

        public void Clear()
        {
            Write(new Dictionary<string, string>());
        }

        private static Dictionary<string, string> Read()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return File.ReadAllLines(FilePath).Select(l => l.Split(new[] { '=' }, 2))
                .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
        }

        private static void Write(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
        }
    }
}
