/*
 * Redemption record tying a user id to a prize id, with optional points and a creation time. Its
 * virtual navigation properties hold the related profile and prize objects.
 */
using System;
using Xamarin.Forms.Internals;

namespace Solrebex.Shared
{
    [Preserve(AllMembers = true)]
    public class RedeemPrize
    {
        public string Id { get; set; }

        public string IdUser { get; set; }
        public string IdPrize { get; set; }
        public int? Points { get; set; }

        public DateTime CreateDate { get; set; }

        public virtual AspNetUserProfile AspNetUserProfile { get; set; }
        public virtual Prize Prize { get; set; }
    }
}
