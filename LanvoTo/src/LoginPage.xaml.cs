using LanvoTo.CommonPage;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanvoTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public static List<string> G_Snames = new List<string>();
        public static string local_str = string.Empty;
        public LoginPage()
        {
            InitializeComponent();
            // Prefills the ID saved after the last successful login, or empty on first run; the
            // shared Uid is set before any login happens.
            Uid.Text = Preferences.Get("LoginID", "");
            Common_Datas.Uid = Uid.Text;
            // Falls back to the default warehouse when no warehouse was ever saved.
            Common_Datas.Selected_WH = Preferences.Get("LastWH", "본사_main");
            Upw.Focus();
        }
        /// <summary>
        /// Returns 0 when the server row could not be read, 1 when the versions match, and 2 after
        /// pushing the update view; OnAppearing only treats 0 as a failure.
        /// </summary>
        public async Task<int> Set_VersionSTR()
        {
            int N = 0;
            AssemblyName assemblyinfo = GetType().Assembly.GetName();
            Version aVersion = assemblyinfo.Version;
            LAppName.Text = assemblyinfo.Name;
            LFileVersion.Text = aVersion.ToString();
            LCopyright.Text = AssemblyCopyright();
            Common_Datas.GetAppName = LAppName.Text;
            Common_Datas.GetAppRev = LFileVersion.Text;
            if (Check_app_init().Equals(true))
            {
                N = 1;
                if (!LFileVersion.Text.StartsWith(Common_Datas.INI_Version.Substring(0, Math.Min(3, Common_Datas.INI_Version.Length))))
                {
                    await DisplayAlert(Common_Datas.GetAppName, "업그레이드를 시작합니다.." +
                                                              "\r\n" + "설치 버전 : " + LFileVersion.Text + " " +
                                                              "\r\n" + "최신 버전 : " + Common_Datas.INI_Version, "OK");
                    await Application.Current.MainPage.Navigation.PushModalAsync(new AutoUpdateView());
                    N = 2;
                }
            }
            return N;
        }
        public string AssemblyCopyright()
        {
            object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
        }
        private void Uid_Completed(object sender, EventArgs e)
        {
            Upw.Focus();
        }
        private void Upw_Completed(object sender, EventArgs e)
        {
            // Pressing Enter in the password box submits exactly like the button.
            LoginBtn_Clicked(sender, e);
        }
        private void LoginBtn_Clicked(object sender, EventArgs e)
        {
            string U_id = Uid.Text.Trim();
            string U_pw = Upw.Text;

            // Only the ID is trimmed, so an ID of only spaces is rejected here, while the password
            // is sent as typed.
            if (string.IsNullOrEmpty(U_id) || string.IsNullOrEmpty(U_pw))//문자열이 비어있는지 체크하는 함수 
            {
                DependencyService.Get<IMessage>().ShortAlert("아이디 또는 비밀번호 오류입니다.");
                return;
            }
            Get_LoginData(U_id, U_pw);
        }
        /// <summary>
        /// Declared async void, so callers cannot await it; failures inside the try block are shown
        /// on ErrorPage instead of being thrown.
        /// </summary>
        public async void Get_LoginData(string p_id, string p_pw)
        {
            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            try
            {
                conn.Open();
                string sqlstr = "CALL `App_Login`('Login', @p_id, @p_pw, '', '')";
                MySqlCommand selcom = new MySqlCommand(sqlstr, conn);
                selcom.Parameters.AddWithValue("@p_id", p_id);
                selcom.Parameters.AddWithValue("@p_pw", p_pw);
                var dr = selcom.ExecuteReader();
                // If the procedure returns several rows, the shared fields keep the values of the
                // last one.
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        Common_Datas.Uid = dr["user"].ToString();
                        Common_Datas.Uphone = dr["phone"].ToString();
                        Common_Datas.Upw = dr["pw"].ToString();
                        Common_Datas.Uchange = dr["check_pw"].ToString();
                        Common_Datas.Ugroup = dr["cgroup"].ToString();
                        Common_Datas.Udept = dr["department"].ToString();
                        Common_Datas.Ugb = dr["gb"].ToString();
                    }
                    // The comparison is exact and case-sensitive; any other value, including
                    // empty, counts as no change needed.
                    if (Common_Datas.Uchange.Equals("TRUE"))
                    {
                        await Navigation.PushAsync(new ChangePW());
                    }
                    else
                    {
                        // Saving the ID lets the constructor prefill it next time; the password
                        // goes to SecureStorage rather than Preferences.
                        Preferences.Set("LoginID", Common_Datas.Uid);
                        await SecureStorage.SetAsync("LoginPW", Common_Datas.Upw);
                        Common_Datas.Selected_WH = Preferences.Get("LastWH", "본사_main");
                        LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName, "로그인 성공", Common_Datas.Uid, Common_Datas.Udept);
                        // Replaces the root page, so the back button cannot return to this login
                        // page.
                        Application.Current.MainPage = new NavigationPage(new MainPage());
                    }
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert("아이디 또는 비밀번호 오류입니다.");
                    LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName, "아이디 또는 비밀번호 오류입니다.", p_id);
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                bool N_check = Common_Datas.Network_Check();
                await Navigation.PushAsync(new ErrorPage(N_check, MethodBase.GetCurrentMethod().DeclaringType.FullName, ex.ToString().Replace("'", " "), Common_Datas.Uid));
            }
            // Also runs after the catch path, so the connection is closed whether or not the query
            // failed.
            conn.Close();
        }

        /// <summary>
        /// Returns true only when the network check passes and the query yields at least one row;
        /// exceptions are written to the console and leave the result false.
        /// </summary>
        public bool Check_app_init()
        {
            bool rslt = false;
            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            if (Common_Datas.Network_Check().Equals(true))
            {
                try
                {
                    // Opening and closing once before the query means a connection failure reaches
                    // the catch before any command is built.
                    conn.Open();
                    conn.Close();

                    // If several rows match, the INI fields end up with the last row's values.
                    string sqlstr = "SELECT * from 0_app_init where AppName = 'LanvoTo' ";
                    MySqlCommand selcom = new MySqlCommand(sqlstr, conn);
                    conn.Open();
                    var dr = selcom.ExecuteReader();
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            Common_Datas.INI_ServerName = dr["ServerName"].ToString();
                            Common_Datas.INI_Version = dr["Version"].ToString();
                            Common_Datas.INI_OTAURL = dr["OTAURL"].ToString();
                            Common_Datas.INI_ExtStr = dr["ExtStr"].ToString();
                        }
                        rslt = true;
                    }
                    conn.Close();
                }
                catch (Exception S_er)
                {
                    Console.WriteLine("[[[[Check_app_init]]]] " + S_er.ToString());
                    conn.Close();
                }
            }
            return rslt;
        }

        #region << 이벤트 >>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            activityIndicator.IsRunning = true;
            // The database checks in Set_VersionSTR run synchronously, so this delay lets the
            // indicator start spinning before they begin.
            await Task.Delay(Common_Datas.Delay_msec);

            if ((await Set_VersionSTR()).Equals(0))
            {
                bool N_check = Common_Datas.Network_Check();
                // On a version-check failure, the error page becomes the new root instead of being
                // pushed.
                Application.Current.MainPage = new NavigationPage(new ErrorPage(N_check, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, "버전 확인에 실패 했습니다.", Common_Datas.Uid));
            }
            activityIndicator.IsRunning = false;
        }

        protected override bool OnBackButtonPressed()
        {
            END_APP();
            // Returning true suppresses the default back behaviour; END_APP alone decides whether
            // the app ends.
            return true;
        }

        public async void END_APP()
        {
            var answer = await DisplayAlert(Common_Datas.GetAppName, "프로그램을 종료합니다.", "확인", "취소");
            if (answer)
            {
                Process.GetCurrentProcess().Kill();
            }
        }


        /// <summary>
        /// Tapping the logo shows two toasts. The logo then scales to 5 while rotating to 18000
        /// degrees over 2500 ms, and returns to scale 1 while rotating to 9000 degrees. Finally all
        /// three rotation properties are reset to 0.
        /// </summary>
        private async void Tapped_Developer(object sender, EventArgs e)
        {
            DependencyService.Get<IMessage>().ShortAlert("개발기간동안 도움 주신 모든 분들 너무 너무 감사합니다. ^^~");
            DependencyService.Get<IMessage>().ShortAlert("만든사람 : 홍길동 , 김철수, 이영희, 박민수, 최수진, 한도윤 ");
            uint time = 2500;
            var m = I_logo.ScaleTo(5, time);
            var n = I_logo.RotateTo(18000, time);
            await Task.WhenAll(m, n);
            var p = I_logo.ScaleTo(1, time);
            var q = I_logo.RotateTo(9000, time);
            await Task.WhenAll(p, q);
            I_logo.Rotation = 0; I_logo.RotationX = 0; I_logo.RotationY = 0;
        }
        #endregion
    }
}
