/*
 * Data model for a prize. Preserve(AllMembers) keeps every member through linking. Stock, Points
 * and LastUpdateDate are nullable, so their missing values stay null rather than zero.
 */
using System;
using Xamarin.Forms.Internals;

namespace Solrebex.Shared
{
    [Preserve(AllMembers = true)]
    public class Prize
    {
        public Prize()
        {

        }

        public string Id { get; set; }

        public string Name { get; set; }

        public int? Stock { get; set; }

        public int? Points { get; set; }

        public string Image { get; set; }

        public DateTime CreateDate { get; set; }
        public DateTime? LastUpdateDate { get; set; }

        public bool IsActive { get; set; }
        public bool IsEnabled { get; set; }
    }
}
