/*
 * Header strip that shows the user ID and handles back and logout taps; back returns to the
 * previous page, or logs out when the main navigation stack holds a single page.
 */
using Xamarin.Forms; using Xamarin.Forms.Xaml;

namespace LanvoTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderNavigationBar : StackLayout
    {
        public HeaderNavigationBar ()
        {
            InitializeComponent ();
            L_Id.Text = Common_Datas.Uid;    //UIDをラベルへ挿入
        }

        private void Tapped_BackImg(System.Object sender, System.EventArgs e)  //戻るボタン
        { 
            // With only one page in the stack there is no earlier page to go back to, so back logs
            // out instead.
            if  (Application.Current.MainPage.Navigation.NavigationStack.Count == 1)
            { LogoutActivity.Logout(); return; }
            Navigation.PopAsync();
        }
        private void Tapped_LogoutImg(System.Object sender, System.EventArgs e)  //ログアウトボタン
        {
            LogoutActivity.Logout();
        }
    }
}
