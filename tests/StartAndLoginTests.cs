using System.Linq;
using LanvoTo.CommonPage;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace LanvoTo.Tests
{
    public class StartAndLoginTests : AppTest
    {
        [Fact]
        public void Start_ShowsLoginWithVersionFromAppInit()
        {
            WaitForLoginPage();

            Assert.Equal("LanvoTo", Text("LAppName"));
            Assert.Equal("1.2.0.0", Text("LFileVersion"));
            Assert.Equal("Copyright © 2026 LanvoTo", Text("LCopyright"));
            Assert.StartsWith("1.2", Common_Datas.INI_Version);
            Assert.Null(Screen.Alert);
        }

        [Fact]
        public void Login_OpensMainPage_KeepsIdAndPassword_AndLogsSuccess()
        {
            Exec("DELETE FROM c_damsouser_log WHERE user = 'tester'");

            Login();

            WaitForPage<MainPage>();
            Assert.Equal("tester", Preferences.Get("LoginID", ""));
            Assert.Equal("1234", Preferences.Get("LoginPW", ""));
            Assert.Equal("로그인 성공", Exec("SELECT detail_action FROM c_damsouser_log WHERE user = 'tester'"));
        }
    }
}
