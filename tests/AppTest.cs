using System;
using System.Linq;
using Android.StandIn;
using MySqlConnector;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanvoTo.Tests
{
    // Each test starts the app the way Android does (the launcher) on a fresh handset, against the
    // database the app names; rows a test needs it writes itself.
    public abstract class AppTest : IDisposable
    {
        protected static readonly string LiveDb = Common_Datas.Mconn.ToString();
        // The database's address with a port where nothing listens.
        protected static readonly string DeadDb = new MySqlConnectionStringBuilder(LiveDb) { Port = 1 }.ToString();
        Screen screen;

        protected AppTest()
        {
            // A test may have pointed the app at a dead database; each one starts at the app's own.
            Common_Datas.connStr = LiveDb;
            Exec("REPLACE INTO c_damsouser (user, pw, check_pw, department, gb) VALUES ('tester', '1234', 'FALSE', 'QA', 16)");
        }

        // The app starts when the test first looks at the screen, after the rows it set up.
        protected Screen Screen => screen ??= Launcher.Start(typeof(Droid.SplashActivity).Assembly);

        public void Dispose() => Host.Active.Stop();

        protected int ToastCount => Screen.Toasts.Count;

        protected void WaitForToast(string text, int after = 0) =>
            Screen.WaitFor(() => Screen.Toasts.Skip(after).Contains(text));

        protected void WaitForPage<T>() where T : Page => Screen.WaitFor(() => Screen.Page is T);

        protected void WaitForLoginPage() =>
            Screen.WaitFor(() => Screen.Page is LoginPage && !string.IsNullOrEmpty(Text("LFileVersion")) && !Screen.Find<ActivityIndicator>("activityIndicator").IsRunning);

        protected void Login(string id = "tester", string pw = "1234")
        {
            WaitForLoginPage();
            Screen.Type("Uid", id);
            Screen.Type("Upw", pw);
            Screen.Click("로그인");
        }

        // Logs in as a user with the authority gb and opens the main menu's tile.
        protected void Open<T>(string tile, int gb = 16) where T : Page
        {
            Exec("UPDATE c_damsouser SET gb = @p0 WHERE user = 'tester'", gb);
            Login();
            WaitForPage<MainPage>();
            Screen.Tap(tile);
            WaitForPage<T>();
        }

        protected string Text(string name) => Screen.Run(() => Screen.Find<Element>(name) switch
        {
            Label label => label.Text,
            InputView input => input.Text,
            var other => throw new ArgumentException(other.GetType().Name),
        });

        // The list rows on the screen, as it prints them.
        protected string[] Rows() => Screen.Text.Split('\n').Where(l => l.StartsWith("| ")).Select(l => l.TrimEnd()).ToArray();

        // Shows the camera a frame holding a Code 128 barcode of text (or a blank frame for null).
        protected static bool ShowCamera(string text)
        {
            var writer = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.CODE_128, Options = new ZXing.Common.EncodingOptions { Width = 400, Height = 120 } };
            var frame = writer.Write(text ?? "X");
            if (text == null)
                Array.Fill(frame.Pixels, (byte)255);
            return ZXing.Mobile.Camera.Show(frame.Pixels, frame.Width, frame.Height);
        }

        protected static object Exec(string sql, params object[] args)
        {
            using var conn = new MySqlConnection(Common_Datas.Mconn.ToString());
            conn.Open();
            using var cmd = new MySqlCommand(sql, conn);
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, args[i]);
            return cmd.ExecuteScalar();
        }
    }
}
