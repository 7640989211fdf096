// Stand-in for Xamarin.Essentials on the Android stand-in: Preferences kept in a file, as the
// handset keeps them across runs, SecureStorage keeping its values there encrypted under a key
// kept apart (the handset's keystore), and Launcher handing an address to the handset's browser.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        internal static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "android-stand-in");
        static readonly string file = Path.Combine(Folder, "shared_prefs.xml");
        static readonly object gate = new object();

        public static string Get(string key, string defaultValue) => Get(key, defaultValue, file);

        public static void Set(string key, string value) => Set(key, value, file);

        internal static string Get(string key, string defaultValue, string file)
        {
            lock (gate)
                return Load(file).TryGetValue(key, out string value) ? value : defaultValue;
        }

        internal static void Set(string key, string value, string file)
        {
            lock (gate)
            {
                var values = Load(file);
                values[key] = value;
                Directory.CreateDirectory(Folder);
                new XElement("map", values.Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value))).Save(file);
            }
        }

        static Dictionary<string, string> Load(string file) => File.Exists(file)
            ? XElement.Load(file).Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
            : new Dictionary<string, string>();
    }

    // Each value is encrypted with AES under one key made on first use and kept in a file of its
    // own; the stored text is the IV and the cipher text, in Base64.
    public static class SecureStorage
    {
        static readonly string file = Path.Combine(Preferences.Folder, "secure_prefs.xml");
        static readonly string keystore = Path.Combine(Preferences.Folder, "keystore");

        public static Task SetAsync(string key, string value)
        {
            using (Aes aes = Key())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(value);
                Preferences.Set(key, Convert.ToBase64String(aes.IV.Concat(encryptor.TransformFinalBlock(plain, 0, plain.Length)).ToArray()), file);
            }
            return Task.CompletedTask;
        }

        public static Task<string> GetAsync(string key)
        {
            string stored = Preferences.Get(key, null, file);
            if (stored == null)
                return Task.FromResult<string>(null);
            byte[] data = Convert.FromBase64String(stored);
            using (Aes aes = Key())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, data.Take(16).ToArray()))
                return Task.FromResult(Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16)));
        }

        static Aes Key()
        {
            Aes aes = Aes.Create();
            lock (keystore)
            {
                if (File.Exists(keystore))
                    aes.Key = File.ReadAllBytes(keystore);
                else
                {
                    Directory.CreateDirectory(Preferences.Folder);
                    File.WriteAllBytes(keystore, aes.Key);
                }
            }
            return aes;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri)));
            return Task.CompletedTask;
        }
    }
}
