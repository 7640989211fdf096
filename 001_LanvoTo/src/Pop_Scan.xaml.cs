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
        }
    }
}
