#pragma warning disable 1591
// Ids as aapt assigns them to Resources/ (checked by .ci/run).
namespace Solrebex.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int bg = 0x7f020000;
            public const int icon = 0x7f020001;
            public const int ins_1 = 0x7f020002;
            public const int ins_2 = 0x7f020003;
            public const int ins_3 = 0x7f020004;
            public const int logo = 0x7f020005;
        }

        public partial class Layout
        {
            public const int _Tabbar = 0x7f030000;
            public const int _Toolbar = 0x7f030001;
        }

        public partial class Style
        {
            public const int MainTheme = 0x7f040000;
        }
    }
}
#pragma warning restore 1591
