/*
 * Extends the parameter loader with mailbox-only fetches: mobile devices, and a boolean array for
 * a list of object references.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    public interface IExchangeMailboxParametersLoader : IExchangeParametersLoader
    {
        AdmExchangeMobileDeviceCollection FetchMobileDevices();

        bool[]  FetchAutoMappings(IList<AdmObjectReference> objectReferences);
    }
}
