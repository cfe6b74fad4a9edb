/*
 * Per-user keyed cache of Exchange property holders, with add, lookup and remove; TryAdd hands
 * back a holder instead of a success flag.
 */
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    public interface IExchangePropertiesCache
    {
        ExchangePropertiesHolder TryAdd(UserSpecificContainerKey key, ExchangePropertiesHolder value);

        bool TryGetValue(UserSpecificContainerKey key, out ExchangePropertiesHolder value);

        bool Remove(UserSpecificContainerKey key);
    }
}
