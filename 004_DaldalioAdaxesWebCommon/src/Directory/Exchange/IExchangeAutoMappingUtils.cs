/*
 * Reports why Exchange auto-mapping cannot be enabled, either for one referenced object or for an
 * array of object keys in a single call.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    public interface IExchangeAutoMappingUtils
    {
        System.Threading.Tasks.Task<Search.ExchangeAutoMappingCannotEnabledReason> GetAutoMappingCannotEnabledReason(DirectoryObjectReference directoryObjectReference);
        System.Threading.Tasks.Task<Search.ExchangeAutoMappingCannotEnabledReason[]> GetAutoMappingCannotEnabledReasons(DirectoryObjectKey[] keys);
    }
}
