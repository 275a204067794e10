/*
 * Declares a single parameterless, void Authorize command; implementations decide what authorizing
 * involves.
 */
namespace Solrebex.Services
{
    public interface IFacebookCommand
    {
        void Authorize();
    }
}
