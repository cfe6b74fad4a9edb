/*
 * Stores Exchange mail parameters under a returned key for later lookup or removal.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Exchange
{
    public interface IExchangeMailParametersCache
    {
        string Add(IAdmExchangeMailParameters value);


        bool TryGetValue(string key, out IAdmExchangeMailParameters value);

        bool Remove(string key);
    }
}
