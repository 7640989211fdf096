using System.Linq;
using LanvoTo.CommonPage;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace LanvoTo.Tests
{
    public class StartAndLoginTests : AppTest
    {
        const string LoginError = "아이디 또는 비밀번호 오류입니다.";

        [Fact]
        public void Start_ShowsLoginWithVersionFromAppInit()
        {
            WaitForLoginPage();

            Assert.Equal("LanvoTo", Text("LAppName"));
            Assert.Equal("1.2.0.0", Text("LFileVersion"));
            Assert.Equal("Copyright © 2026 LanvoTo", Text("LCopyright"));
            Assert.Equal("1.2.0", Common_Datas.INI_Version);
            Assert.Null(Screen.Alert);
        }

        [Fact]
        public void Upgrade_AlertsThenOpensOtaAddress()
        {
            Exec("UPDATE 0_app_init SET Version = '3.1.0' WHERE AppName = 'LanvoTo'");
            try
            {
                Screen.WaitFor(() => Screen.Alert != null);
                Assert.Contains("최신 버전 : 3.1.0", Screen.Alert.Message);
                Screen.Answer(true);

                WaitForPage<AutoUpdateView>();
                Screen.WaitFor(() => Screen.Browser == (string)Exec("SELECT OTAURL FROM 0_app_init WHERE AppName = 'LanvoTo'"));
                Assert.Equal("최신 버전 : 3.1.0", Text("L_Version"));
            }
            finally
            {
                Exec("UPDATE 0_app_init SET Version = '1.2.0' WHERE AppName = 'LanvoTo'");
            }
        }

        [Fact]
        public void VersionCheckFailure_ShowsErrorPage_WhichLogsTheError()
        {
            Exec("DELETE FROM c_damsouser_log WHERE action LIKE 'LanvoTo.LoginPage%'");
            Exec("UPDATE 0_app_init SET AppName = 'LanvoTo-off' WHERE AppName = 'LanvoTo'");
            try
            {
                WaitForPage<ErrorPage>();
                Assert.Equal("버전 확인에 실패 했습니다.", Text("L_Err"));
                Screen.WaitFor(() => Exec("SELECT detail_action FROM c_damsouser_log WHERE action LIKE 'LanvoTo.LoginPage%'") as string == "버전 확인에 실패 했습니다.");
            }
            finally
            {
                Exec("UPDATE 0_app_init SET AppName = 'LanvoTo' WHERE AppName = 'LanvoTo-off'");
            }
        }

        [Fact]
        public void Start_WithTheDatabaseUnreachable_ShowsErrorPage()
        {
            Common_Datas.connStr = DeadDb;

            WaitForPage<ErrorPage>();
            Assert.Equal("버전 확인에 실패 했습니다.", Text("L_Err"));
        }

        [Fact]
        public void Login_OpensMainPage_KeepsIdAndPassword_AndLogsSuccess()
        {
            Exec("DELETE FROM c_damsouser_log WHERE user = 'tester'");
            Preferences.Set("LoginID", "someone");
            Preferences.Set("LoginPW", "");

            Login();

            WaitForPage<MainPage>();
            Assert.Equal("tester", Preferences.Get("LoginID", ""));
            Assert.Equal("", Preferences.Get("LoginPW", ""));
            Assert.Equal("1234", SecureStorage.GetAsync("LoginPW").Result);
            Assert.Equal("로그인 성공", Exec("SELECT detail_action FROM c_damsouser_log WHERE user = 'tester'"));

            Screen.Tap("I_Logout");
            WaitForLoginPage();
            Assert.Equal("tester", Text("Uid"));
        }

        [Fact]
        public void Login_RefusesEmptyFieldWithoutDatabase_AndWrongPasswordWithLog()
        {
            Exec("DELETE FROM c_damsouser_log WHERE user = 'tester'");
            WaitForLoginPage();

            Common_Datas.connStr = DeadDb;
            Screen.Type("Uid", "tester");
            Screen.Type("Upw", "");
            Screen.Click("로그인");
            WaitForToast(LoginError);
            Assert.IsType<LoginPage>(Screen.Page);

            Common_Datas.connStr = LiveDb;
            int toasts = ToastCount;
            Screen.Type("Upw", "9999");
            Screen.Complete("Upw");
            WaitForToast(LoginError, toasts);
            Assert.IsType<LoginPage>(Screen.Page);
            Assert.Equal(LoginError, Exec("SELECT detail_action FROM c_damsouser_log WHERE user = 'tester'"));
        }

        [Fact]
        public void ForcedPasswordChange_StoresNewPasswordThatLogsIn()
        {
            Exec("REPLACE INTO c_damsouser (user, pw, check_pw, gb) VALUES ('fresh', '0000', 'TRUE', 16)");
            Login("fresh", "0000");
            WaitForPage<ChangePW>();

            Screen.Type("E_NewPw", "4321");
            Screen.Type("E_NewPw2", "4322");
            Screen.Click("변경");
            WaitForToast("새 비밀번호가 일치하지 않습니다.");
            Assert.Equal("0000", Exec("SELECT pw FROM c_damsouser WHERE user = 'fresh'"));

            Screen.Type("E_NewPw2", "4321");
            Screen.Click("변경");
            WaitForLoginPage();
            Assert.Equal("4321", Exec("SELECT pw FROM c_damsouser WHERE user = 'fresh'"));
            Assert.Equal("FALSE", Exec("SELECT check_pw FROM c_damsouser WHERE user = 'fresh'"));

            Login("fresh", "4321");
            WaitForPage<MainPage>();
        }

        [Fact]
        public void DatabaseFailure_OpensErrorPage_ToastsWhenLogFails_AndLeadsBackToLogin()
        {
            Open<Search_Rack>("F_Search");
            Common_Datas.connStr = DeadDb;
            Screen.Type("E_SearchStr", "A");
            Screen.Click("검색");

            WaitForPage<ErrorPage>();
            Assert.Equal("LanvoTo.Search_Rack.Get_DataList", Text("L_Page"));
            Assert.Equal("네트워크 연결 : 정상", Text("L_Network"));
            WaitForToast("로그를 남기지 못했습니다. \n 네트워크를 확인해주세요.");

            Common_Datas.connStr = LiveDb;
            Screen.Click("로그인 화면으로");
            WaitForLoginPage();
        }

        [Fact]
        public void Credits_DoubleTapShowsTwoToasts_AndLogoComesBackUpright()
        {
            WaitForLoginPage();

            Screen.Tap("ST_REV");

            WaitForToast("개발기간동안 도움 주신 모든 분들 너무 너무 감사합니다. ^^~");
            WaitForToast("만든사람 : 홍길동 , 김철수, 이영희, 박민수, 최수진, 한도윤 ");
            var logo = Screen.Find<Image>("I_logo");
            Screen.WaitFor(() => logo.Rotation > 0);
            Screen.WaitFor(() => logo.Rotation == 0 && logo.Scale == 1 && !logo.AnimationIsRunning("RotateTo"), 10);
        }

        [Fact]
        public void BackKey_AsksBeforeExit_AndCancelKeepsTheApp()
        {
            WaitForLoginPage();
            Screen.Back();
            Screen.WaitFor(() => Screen.Alert?.Message == "프로그램을 종료합니다.");
            Screen.Answer(false);
            Assert.IsType<LoginPage>(Screen.Page);

            Login();
            WaitForPage<MainPage>();
            Screen.Back();
            Screen.WaitFor(() => Screen.Alert?.Message == "프로그램을 종료합니다.");
            Screen.Answer(false);
            Assert.IsType<MainPage>(Screen.Page);
            Assert.False(Screen.AppClosed);
        }
    }
}
