// Stand-in for ZXing.Net.Mobile's Xamarin.Forms scanner view (not served by NuGet). It holds no
// camera: the device hands it what the camera sees through Scan, and while it is scanning and
// analyzing it reports that text as a ZXing.Result from the real ZXing.Net.
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);
        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }
        public bool IsAnalyzing { get; set; } = true;
        public bool IsTorchOn { get; set; }

        // The camera focuses by itself here; nothing to do.
        public void AutoFocus() { }

        /// <summary>What the camera sees; reported only while scanning and analyzing.</summary>
        public bool Scan(string text)
        {
            if (!IsScanning || !IsAnalyzing || OnScanResult == null)
                return false;
            OnScanResult(new Result(text, null, null, BarcodeFormat.QR_CODE));
            return true;
        }
    }
}
