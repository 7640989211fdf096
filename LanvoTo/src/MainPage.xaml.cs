/*
 * Main menu page that opens the rack insert, move, search and history pages. Insert and move need
 * the Fork or Wonga authority for the current Ugb; without either, a short alert is shown instead.
 * Each handler disables its own button before pushing its page, and OnAppearing re-enables all
 * four buttons when the page shows again. This keeps a repeat tap from pushing a second copy while
 * navigation is in progress.
 */
using System;
using Xamarin.Forms;

namespace LanvoTo
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        async void InsertRack(object sender, EventArgs e)
        {
            // Either authority is enough. When both checks fail, the button stays enabled, so the
            // user can tap it again after gaining authority.
            if (Common_Datas.Check_Auth(Common_Datas.Ugb, Common_Datas.Common_Authority.Fork) || Common_Datas.Check_Auth(Common_Datas.Ugb, Common_Datas.Common_Authority.Wonga))
            {
                F_Input.IsEnabled = false;
                await Navigation.PushAsync(new Insert_Rack());
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("입력 권한이 없습니다.\r\n 지게차 권한을 획득하세요!");
            }
        }

        async void SearchRack(object sender, EventArgs e)
        {
            F_Search.IsEnabled = false;
            await Navigation.PushAsync(new Search_Rack());
        }

        async void HistoryRack(object sender, EventArgs e)
        {
            F_History.IsEnabled = false;
            await Navigation.PushAsync(new Search_History());
        }

        /// <summary>
        /// Runs on first display and again on return from a pushed page, restoring the buttons that
        /// the handlers disabled.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            F_Input.IsEnabled = true;
            F_Move.IsEnabled = true;
            F_Search.IsEnabled = true;
            F_History.IsEnabled = true;
        }

        /// <summary>
        /// Returning true consumes the back press, so the app closes only through the confirmation
        /// dialog in END_APP.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            END_APP();
            return true;
        }

        public async void END_APP()
        {
            bool result = await DisplayAlert(Common_Datas.GetAppName, "프로그램을 종료합니다.", "확인", "취소");
            if (result)
            {
                // Killing the process ends the app outright rather than popping this root page.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        async void MoveRack(object sender, EventArgs e)
        {
            if (Common_Datas.Check_Auth(Common_Datas.Ugb, Common_Datas.Common_Authority.Fork) || Common_Datas.Check_Auth(Common_Datas.Ugb, Common_Datas.Common_Authority.Wonga))
            {
                F_Move.IsEnabled = false;
                await Navigation.PushAsync(new Move_Rack());
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("이동 권한이 없습니다.\r\n 지게차 권한을 획득하세요!");
            }
        }
    }
}
