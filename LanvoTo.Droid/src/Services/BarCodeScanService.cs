/*
 * Registers an Android barcode scanner with the Xamarin.Forms dependency service; it opens the
 * camera scan screen with fixed captions and returns the decoded text.
 */
using System;

using LanvoTo.Services;
using System.Threading.Tasks;

using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using ZXing;

[assembly: Xamarin.Forms.Dependency(typeof(LanvoTo.Droid.Services.BarCodeScanService))]
namespace LanvoTo.Droid.Services
{
    public class BarCodeScanService : ScanService
    {
        public async Task<string> ScanAsync()
        {
            var scanner = new MobileBarcodeScanner()
            {
                TopText = "BarCodeScan", 
                BottomText = "Scanning...."

            };

            var result = await scanner.Scan();

            // Yields null when the scanner returns no result.
            return result?.Text;
        }
    }
}
