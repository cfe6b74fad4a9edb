/*
 * Base class for appliers whose values are Exchange proxy addresses. It gives subclasses the
 * current addresses, already parsed.
 */
#region Using directives

using System;

using Daldalio.Adaxes.Interop.Adsi.Cache;

#endregion Using directives

namespace Daldalio.Adaxes.Adsi.Exchange;

internal abstract class ProxyAddressModificationApplier<T> : MultiValuedParameterModificationApplier<T>
    where T : AdmExchangeProxyAddress
{
    private readonly Func<string[]?> _currentProxyAddressesProvider;
    private readonly string[]? _lastKnownCurrentValues;

    protected ProxyAddressModificationApplier(
        Func<string[]?> currentProxyAddressesProvider, string[]? lastKnownCurrentValues)
    {
        this._currentProxyAddressesProvider = currentProxyAddressesProvider;
        this._lastKnownCurrentValues = lastKnownCurrentValues;
    }

    protected AdmExchangeProxyAddress[] GetCurrentProxyAddresses()
    {
        // Values given to the constructor win, and the provider is only invoked when they are
        // null, again on every call. A null result gives an empty array; otherwise each string is
        // parsed with AdmExchangeProxyAddress.Parse.
        string[]? proxyAddresses = this._lastKnownCurrentValues
            ?? this._currentProxyAddressesProvider.Invoke();

        if (proxyAddresses is null)
        {
            return Array.Empty<AdmExchangeProxyAddress>();
        }

        return Array.ConvertAll(proxyAddresses, AdmExchangeProxyAddress.Parse);
    }
}
