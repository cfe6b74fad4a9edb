/*
 * Describes a COM-visible dual interface for a pending set of proxy address changes, where each
 * entry pairs an IAdmExchangeProxyAddress with an ADS_PROPERTY_OPERATION_ENUM that says how it is
 * applied. CreateAddress builds an address of a given type and custom prefix, which Add then
 * attaches with an operation. GetOperation and SetOperation read or change that operation
 * afterwards, and GetAllPrefixes and GetAddressesByPrefix group the entries by prefix.
 */
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents a modification collection of proxy addresses.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("FFA8BCCB-D527-402A-95BD-046CEAAAB4F1")]
    public interface IAdmExchangeProxyAddressModificationCollection
        : IEnumerable
    {
        int Count { get;}
        bool OverrideOldValues { get; set;}
        bool AreValueReferencesAllowed { get;set;}
        void Add(ADS_PROPERTY_OPERATION_ENUM operationArg, IAdmExchangeProxyAddress proxyAddressArg);
        void Clear();
        IAdmExchangeProxyAddress CreateAddress(ADM_EXCHANGE_ADDRTYPE_ENUM addressTypeArg, string customPrefixArg);
        /// <summary>
        /// Returns the entry at the index together with its operation through the out parameter, so
        /// one call yields both halves of the pair.
        /// </summary>
        IAdmExchangeProxyAddress GetAddress(int indexArg, out ADS_PROPERTY_OPERATION_ENUM operationArg);
        string[] GetAllPrefixes();
        IAdmExchangeProxyAddress[] GetAddressesByPrefix(string prefixArg);
        ADS_PROPERTY_OPERATION_ENUM GetOperation(IAdmExchangeProxyAddress proxyAddressArg);
        void SetOperation(IAdmExchangeProxyAddress proxyAddressArg, ADS_PROPERTY_OPERATION_ENUM operationArg);
        void Remove(IAdmExchangeProxyAddress proxyAddressArg);
    }
}
