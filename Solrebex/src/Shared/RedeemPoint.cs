/*
 * Redemption record tying a user id to a point id, with an optional value and creation time. Its
 * virtual navigation properties hold the related profile and point objects.
 */
using System;
using Xamarin.Forms.Internals;

namespace Solrebex.Shared
{
    [Preserve(AllMembers = true)]
    public class RedeemPoint
    {
        public string Id { get; set; }

        public string IdUser { get; set; }
        public string IdPoint { get; set; }
        public int? Value { get; set; }

        public DateTime CreateDate { get; set; }

        public virtual AspNetUserProfile AspNetUserProfile { get; set; }
        public virtual Point Point { get; set; }
    }
}
