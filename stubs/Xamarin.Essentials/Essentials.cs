// Stand-in for Xamarin.Essentials on the Android stand-in: Preferences kept in a file, as the
// handset keeps them across runs, and Launcher handing an address to the handset's browser.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "android-stand-in", "shared_prefs.xml");
        static readonly object gate = new object();

        public static string Get(string key, string defaultValue)
        {
            lock (gate)
                return Load().TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                new XElement("map", values.Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value))).Save(file);
            }
        }

        static Dictionary<string, string> Load() => File.Exists(file)
            ? XElement.Load(file).Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
            : new Dictionary<string, string>();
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
