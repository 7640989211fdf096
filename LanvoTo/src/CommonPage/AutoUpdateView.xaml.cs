using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanvoTo.CommonPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutoUpdateView : ContentPage
    {
        public AutoUpdateView()
        {
            // Builds the page from compiled XAML; its x:Class must name this class.
            InitializeComponent();
        }

        // Shows the version read from 0_app_init and opens its OTA address for the download.
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            L_Version.Text = "최신 버전 : " + Common_Datas.INI_Version;
            await Launcher.OpenAsync(Common_Datas.INI_OTAURL);
        }
    }
}
