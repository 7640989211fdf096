// Stand-in for Mono.Android: only the members LanvoTo's Android head and Xamarin.Essentials call.
// The activities run on the stand-in's host (Android.StandIn.Host).
using System;
using Android.StandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Content.Context
    {
        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }

        protected virtual void OnResume() { }

        // The back key: by default the activity ends.
        public virtual void OnBackPressed() => Finish();

        public void Finish() => Host.Active.Finish(this);

        internal void PerformCreate() => OnCreate(null);

        internal void PerformResume() => OnResume();
    }

    public class Application : Content.Context
    {
        public static Content.Context Context { get; internal set; }
    }
}

namespace Android.Content
{
    public abstract class Context
    {
        public virtual void StartActivity(Intent intent) => Host.Active.StartActivity(intent);
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(Context packageContext, Type type) => Component = type;

        public Intent(string action, Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Net.Uri Data { get; }
        internal Type Component { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Sensor = 4 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
}

namespace Android.Net
{
    public sealed class Uri
    {
        readonly string text;

        Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.OS
{
    public sealed class Bundle { }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Library resource ids need no update here: no library brings resources.
        public static void UpdateIdValues() { }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public sealed class Toast
    {
        readonly string text;

        Toast(string text) => this.text = text;

        public static Toast MakeText(Content.Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Host.Active.ShowToast(text);
    }
}
