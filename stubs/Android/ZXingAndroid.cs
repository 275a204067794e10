// Stand-in for ZXing.Net.Mobile's Android part, as MainActivity calls it. The scanner stand-in
// (stubs/ZXing.Net.Mobile) has no renderer to register and asks for no permission of its own.
using global::Android.Content.PM;

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init() { }
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}
