using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;

namespace LanvoTo.Droid
{
    /// <summary>
    /// NoHistory keeps the splash screen off the back stack, so pressing Back from the main screen
    /// leaves the app instead of returning here.
    /// </summary>
    [Activity(Label = "담소랙니", Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Sensor, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class SplashActivity : Activity
    {
        Task startupWork;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Startup runs off the UI thread so the splash theme stays on screen during the wait;
            // it starts on the first resume only, so the main screen opens once.
            if (startupWork == null)
            {
                startupWork = new Task(() => { SimulateStartup(); });
                startupWork.Start();
            }
        }

        async Task SimulateStartup()
        {
            // Half-second pause before the main screen opens.
            await Task.Delay(500);
            StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }
    }
}
