/*
 * Result holder pairing description, name and image text with an integer value and total and
 * redeem point counts, with all members preserved.
 */
using Xamarin.Forms.Internals;

namespace Solrebex.Shared
{
    [Preserve(AllMembers =true)]
    public class QRResult
    {
        public string Description { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }

        public int Value { get; set; }
        public int TotalPoint { get; set; }
        public int RedeemPoint { get; set; }
    }
}
