// Stand-in for the Android system that runs the app: one main (UI) thread with its
// SynchronizationContext, the activities it starts and finishes, and what the handset shows
// besides them (toasts, the browser).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.App;
using Android.Content;

namespace Android.StandIn
{
    public sealed class Host : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        readonly List<Activity> activities = new List<Activity>();
        readonly List<string> toasts = new List<string>();

        Host()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public static Host Active { get; private set; }

        public bool IsMainThread => Thread.CurrentThread == thread;
        public bool Running { get; private set; } = true;
        // An exception nothing caught on the main thread: on a handset the app stops there.
        public Exception Crash { get; private set; }
        // The address the browser was last asked to open.
        public string Browser { get; private set; }
        public IReadOnlyList<string> Toasts { get { lock (toasts) return toasts.ToArray(); } }
        public bool AppClosed => Running && activities.Count == 0;

        // A fresh handset for one run of the app; the previous one stops.
        public static Host Start()
        {
            Active?.Stop();
            Xamarin.Forms.Platform.Android.Platform.Current = null;
            Active = new Host();
            Application.Context = new Application();
            return Active;
        }

        public void Stop()
        {
            Running = false;
            queue.CompleteAdding();
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    Crash = e;
                    Console.Error.WriteLine("The app stopped: " + e);
                    Stop();
                    return;
                }
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            try
            {
                queue.Add((d, state));
            }
            catch (InvalidOperationException)
            {
                // The app has stopped: nothing runs any more.
            }
        }

        // Runs d on the main thread and waits for it; its exception is thrown here.
        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(_ =>
            {
                try { d(state); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            }, null);
            while (!done.Wait(50))
            {
                if (!Running)
                    throw new InvalidOperationException("The app is not running.", Crash);
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        internal void StartActivity(Intent intent)
        {
            if (intent.Component != null)
                Post(_ => Launch((Activity)Activator.CreateInstance(intent.Component)), null);
            else if (intent.Action == Intent.ActionView)
                Browser = intent.Data.ToString();
        }

        void Launch(Activity activity)
        {
            // An activity marked NoHistory leaves the stack once another one starts over it.
            activities.RemoveAll(a => a.GetType().GetCustomAttributes(typeof(ActivityAttribute), false) is ActivityAttribute[] attrs && attrs.Length > 0 && attrs[0].NoHistory);
            activities.Add(activity);
            activity.PerformCreate();
            activity.PerformResume();
        }

        internal void Finish(Activity activity) => activities.Remove(activity);

        public Activity Foreground => activities.Count > 0 ? activities[activities.Count - 1] : null;

        internal void ShowToast(string text)
        {
            lock (toasts) toasts.Add(text);
        }
    }
}
