/*
 * Looks up an attribute's friendly name for a given object type and exposes a long UsnChanged
 * value.
 */
namespace Daldalio.Adaxes.Web.Common.Utils
{
    public interface IAttributeFriendlyNameProvider
    {
        long UsnChanged { get; }

        string GetFriendlyName(string attributeName, string objectType);
    }
}
