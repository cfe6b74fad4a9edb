/*
 * Domain-level operation that finds the Exchange servers available in a managed domain and returns
 * them as an array.
 */
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;


namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    public interface IManagedDomainExchangeOps
    {
        Daldalio.Adaxes.Web.Core.Directory.Exchange.IExchangeServer[] FindAvailableExchangeServers();
    }
}
