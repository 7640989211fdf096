using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace LanvoTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pop_Scan : Popup
    {
        public string Gb = string.Empty;

        public Pop_Scan(string p_gb)
        {
            InitializeComponent();

            Gb = p_gb;

            // Clearing first means a popup closed by tapping outside leaves an empty value, not an
            // earlier scan; any p_gb other than "Location" targets the barcode.
            if( Gb.Equals("Location") )
            {
                Common_Datas.Search_Location = string.Empty;
            }
            else
            {
                Common_Datas.Search_Barcode = string.Empty;
            }
        }

        private void ZXingScannerView_OnScanResult(ZXing.Result result)
        {
            // The scanner reports from its own thread and may report a code more than once, so
            // the first result is taken on the main thread and scanning stops there.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!Scanner.IsScanning)
                {
                    return;
                }
                Scanner.IsScanning = false;

                if( Gb.Equals("Location") )
                {
                    Common_Datas.Search_Location = result.Text;
                }
                else
                {
                    Common_Datas.Search_Barcode = result.Text;
                }

                // Closes after the first scan result.
                Dismiss("");
            });
        }
    }
}
