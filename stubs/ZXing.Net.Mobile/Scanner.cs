// Stand-in for ZXing.Net.Mobile(.Forms) over a stand-in for the handset's camera: a test shows
// the camera a frame of pixels, the real ZXing.Net decodes it, and only a decoded barcode reaches
// the scanner on screen (a ZXingScannerView that is scanning, on the camera's thread, or a
// MobileBarcodeScanner's Scan).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        public ZXingScannerView() => global::ZXing.Mobile.Camera.Attach(this);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        // Scanning while its renderer has it on screen.
        internal bool Live => IsScanning && IsPlatformEnabled;

        internal void RaiseScanResult(Result result) => OnScanResult?.Invoke(result);
    }

    public class ZXingDefaultOverlay : Grid { }
}

namespace ZXing.Mobile
{
    // The full-screen camera view; Scan ends with the barcode read, or null when it is cancelled.
    public class MobileBarcodeScanner
    {
        public string TopText { get; set; }
        public string BottomText { get; set; }

        public Task<Result> Scan() => Camera.Open();
    }

    public static class Camera
    {
        static readonly List<WeakReference<ZXingScannerView>> views = new List<WeakReference<ZXingScannerView>>();
        static TaskCompletionSource<Result> scan;

        // Shows the camera one frame (BGRA, 4 bytes a pixel); true when a barcode was read from it.
        public static bool Show(byte[] pixels, int width, int height)
        {
            Result result = new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(pixels, width, height, RGBLuminanceSource.BitmapFormat.BGRA32));
            if (result == null)
                return false;
            TaskCompletionSource<Result> pending = Interlocked.Exchange(ref scan, null);
            if (pending != null)
                return pending.TrySetResult(result);
            ZXingScannerView[] live;
            lock (views)
                live = views.Select(v => v.TryGetTarget(out var view) ? view : null).Where(v => v != null && v.Live).ToArray();
            // As on the handset, the result comes from the camera's own thread, and an exception
            // there stops the app.
            foreach (ZXingScannerView view in live)
                new Thread(() =>
                {
                    try
                    {
                        view.RaiseScanResult(result);
                    }
                    catch (Exception e)
                    {
                        Device.BeginInvokeOnMainThread(() => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw());
                    }
                }) { IsBackground = true, Name = "camera" }.Start();
            return live.Length > 0;
        }

        // The user leaves the full-screen camera view without a barcode.
        public static void Cancel() => Interlocked.Exchange(ref scan, null)?.TrySetResult(null);

        internal static void Attach(ZXingScannerView view)
        {
            lock (views)
            {
                views.RemoveAll(v => !v.TryGetTarget(out _));
                views.Add(new WeakReference<ZXingScannerView>(view));
            }
        }

        internal static Task<Result> Open()
        {
            var opened = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            scan = opened;
            return opened.Task;
        }
    }
}
