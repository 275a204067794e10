/*
 * Minimal record pairing a code string and name with an integer point count.
 */
using Xamarin.Forms.Internals;

namespace Solrebex.Shared
{
    [Preserve(AllMembers = true)]
    public class QrModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public int Point { get; set; }
    }
}
