using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanvoTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorPage : ContentPage
    {
        public ErrorPage(bool p_network, string p_page, string p_err, string p_uid = null, string p_depart = null)
        {
            InitializeComponent();

            L_Network.Text = p_network ? "네트워크 연결 : 정상" : "네트워크 연결 : 장애";
            L_Page.Text = p_page;
            L_Err.Text = p_err;

            LogActivity.Insert_Log(p_page, p_err, p_uid, p_depart);
        }

        private void Login_Clicked(object sender, EventArgs e)
        {
            LogoutActivity.Logout();
        }
    }
}
