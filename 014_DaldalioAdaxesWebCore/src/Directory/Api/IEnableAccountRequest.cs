/*
 * Exposes the requested new account status as a single boolean.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public interface IEnableAccountRequest
    {
        bool NewStatus { get; }
    }
}
