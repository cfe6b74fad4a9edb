#region Using directives

using System;
using System.Collections.Generic;

#endregion Using directives

namespace Daldalio.Adaxes.Adsi.Exchange;

/// <summary>
/// Computes the final e-mail addresses (all proxy addresses) of a recipient from its current
/// proxy addresses and a list of add and delete edits.
/// </summary>
internal class EmailAddressesModificationApplier : ProxyAddressModificationApplier<AdmExchangeProxyAddress>
{
    public EmailAddressesModificationApplier(
        Func<string[]?> currentProxyAddressesProvider, string[]? lastKnownCurrentValues)
        : base(currentProxyAddressesProvider, lastKnownCurrentValues)
    {
    }

    protected override HashSet<AdmExchangeProxyAddress> GetCurrentValues()
    {
        return new HashSet<AdmExchangeProxyAddress>(GetCurrentProxyAddresses());
    }
}
