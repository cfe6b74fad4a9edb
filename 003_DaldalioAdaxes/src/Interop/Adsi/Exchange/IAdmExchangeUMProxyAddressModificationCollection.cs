/*
 * Has the same shape as the proxy address modification collection, but its entries pair an
 * IAdmExchangeUMProxyAddress with an ADS_PROPERTY_OPERATION_ENUM, and it has no
 * AreValueReferencesAllowed switch and no prefix lookups.
 */
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("5C7AD16B-7841-49BB-B8FA-C4D9AE38545C")]
    public interface IAdmExchangeUMProxyAddressModificationCollection
        : IEnumerable
    {
        int Count { get; }
        bool OverrideOldValues { get; set;}
        void Add(ADS_PROPERTY_OPERATION_ENUM operationArg, IAdmExchangeUMProxyAddress proxyAddressArg);
        void Clear();
        /// <summary>
        /// Takes no arguments, unlike the general collection's CreateAddress, which needs an
        /// address type and a custom prefix.
        /// </summary>
        IAdmExchangeUMProxyAddress CreateAddress();
        IAdmExchangeUMProxyAddress GetAddress(int indexArg, out ADS_PROPERTY_OPERATION_ENUM operationArg);
        ADS_PROPERTY_OPERATION_ENUM GetOperation(IAdmExchangeUMProxyAddress proxyAddressArg);
        void SetOperation(IAdmExchangeUMProxyAddress proxyAddressArg, ADS_PROPERTY_OPERATION_ENUM operationArg);
        void Remove(IAdmExchangeUMProxyAddress proxyAddressArg);
    }
}
