/*
 * Applies modifications to a recipient's unified messaging extensions, which are the non-primary
 * EUM proxy addresses. GetCurrentValues picks these out of the base class's current addresses, and
 * the inherited ApplyModifications computes the new set. ApplyModificationsToEmailAddresses then
 * merges that set back while leaving every other address unchanged.
 */
#region Using directives

using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

#endregion Using directives

namespace Daldalio.Adaxes.Adsi.Exchange;

internal class UMExtensionModificationApplier : ProxyAddressModificationApplier<AdmExchangeUMProxyAddress>
{
    public UMExtensionModificationApplier(
        Func<string[]?> currentProxyAddressesProvider, string[]? lastKnownCurrentValues)
        : base(currentProxyAddressesProvider, lastKnownCurrentValues)
    {
    }

    protected override HashSet<AdmExchangeUMProxyAddress> GetCurrentValues()
    {
        var toReturn = new HashSet<AdmExchangeUMProxyAddress>();

        foreach (AdmExchangeProxyAddress proxyAddress in GetCurrentProxyAddresses())
        {
            if (IsUMExtension(proxyAddress))
            {
                // The cast relies on Parse having returned an AdmExchangeUMProxyAddress for every
                // such address.
                toReturn.Add((AdmExchangeUMProxyAddress)proxyAddress);
            }
        }

        return toReturn;
    }

    public AdmExchangeProxyAddress[] ApplyModificationsToEmailAddresses(
        MultiValuedParameterModificationCollection<AdmExchangeUMProxyAddress>? modifications)
    {
        var toReturn = new List<AdmExchangeProxyAddress>();

        AdmExchangeUMProxyAddress[] umExtensions = ApplyModifications(modifications);

        // Result order: the non-extension addresses in their current order, including primary EUM
        // ones, followed by the computed extensions.
        foreach (AdmExchangeProxyAddress proxyAddress in GetCurrentProxyAddresses())
        {
            if (!IsUMExtension(proxyAddress))
            {
                toReturn.Add(proxyAddress);
            }
        }

        foreach (AdmExchangeUMProxyAddress umExtension in umExtensions)
        {
            toReturn.Add(umExtension);
        }

        return toReturn.ToArray();
    }

    private static bool IsUMExtension(AdmExchangeProxyAddress proxyAddress)
    {
        // An extension here is any non-primary unified messaging address; a primary one is
        // treated as an ordinary address.
        return proxyAddress.AddressType == ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_EUM
            && !proxyAddress.IsPrimary;
    }
}
