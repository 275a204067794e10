/*
 * Enumerates three entry kinds: email, plain text and password.
 */
using Xamarin.Forms;

namespace Solrebex.Shared
{
    public enum EntryTypes
    {
        email,
        text,
        password
    }
}
