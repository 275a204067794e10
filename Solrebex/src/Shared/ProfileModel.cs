/*
 * Profile data holder with identity and contact strings, point totals and a collected-item count.
 * Its numeric fields are non-nullable, so an absent value reads as zero.
 */
using Xamarin.Forms.Internals;

namespace Solrebex.Shared
{
    [Preserve(AllMembers = true)]
    public class ProfileModel
    {
        public string Id { get; set; }

        public string Email { get; set; }
        public string Fullname { get; set; }
        public string Company { get; set; }
        public string Contact { get; set; }

        public int TotalPoint { get; set; }
        public int RedeemPoint { get; set; }

        public int ItemsCollected { get; set; }

        public string Source { get; set; }
    }
}
