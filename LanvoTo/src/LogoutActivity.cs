using Xamarin.Forms;

namespace LanvoTo
{
    public class LogoutActivity
    {
        public static void Logout()
        {
            Common_Datas.Uid = string.Empty;
            Common_Datas.Uphone = string.Empty;

            Application.Current.MainPage = new NavigationPage(new LoginPage());
        }
    }
}
