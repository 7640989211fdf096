// Stand-in for the launcher on the handset's home screen: it starts the app's MainLauncher
// activity. Run from the command line it also prints the screen whenever it changes, until stopped.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;

namespace Android.StandIn
{
    public static class Launcher
    {
        public static Screen Start(Assembly app)
        {
            Type main = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Host host = Host.Start();
            host.StartActivity(new Intent(Application.Context, main));
            return new Screen(host);
        }

        public static void Run(Assembly app)
        {
            Screen screen = Start(app);
            string shown = null;
            int toasts = 0;
            while (true)
            {
                string text = screen.Text;
                if (text != shown)
                    Console.WriteLine(shown = text);
                var all = screen.Toasts;
                for (; toasts < all.Count; toasts++)
                    Console.WriteLine("== toast " + all[toasts]);
                Thread.Sleep(250);
            }
        }
    }
}
