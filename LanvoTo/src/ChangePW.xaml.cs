using MySqlConnector;
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanvoTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePW : ContentPage
    {
        public ChangePW()
        {
            InitializeComponent();
        }

        private async void Change_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(E_NewPw.Text) || string.IsNullOrEmpty(E_NewPw2.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("새 비밀번호를 입력해주세요.");
                return;
            }
            if (!E_NewPw.Text.Equals(E_NewPw2.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("새 비밀번호가 일치하지 않습니다.");
                return;
            }

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            try
            {
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("CALL `App_Login`('ChangePW', @p_id, @p_pw, @p_npw, '')", conn);
                cmd.Parameters.AddWithValue("@p_id", Common_Datas.Uid);
                cmd.Parameters.AddWithValue("@p_pw", Common_Datas.Upw);
                cmd.Parameters.AddWithValue("@p_npw", E_NewPw.Text);
                cmd.ExecuteNonQuery();
                conn.Close();

                DependencyService.Get<IMessage>().ShortAlert("비밀번호를 변경했습니다. 다시 로그인해주세요.");
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                bool N_check = Common_Datas.Network_Check();
                Application.Current.MainPage = new NavigationPage(new ErrorPage(N_check, MethodBase.GetCurrentMethod().DeclaringType.FullName, ex.ToString().Replace("'", " "), Common_Datas.Uid));
            }
            conn.Close();
        }
    }
}
