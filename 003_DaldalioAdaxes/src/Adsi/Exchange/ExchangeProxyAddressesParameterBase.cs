/*
 * Converts each item to its ToString form for the property list and parses it back with
 * AdmExchangeProxyAddress.Parse. Value references are resolved through a resolver picked by T.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Base of the multi-valued parameters that hold proxy addresses (proxyAddresses, the UM
    /// extensions): each address is kept in the property list in its "prefix:address" form.
    /// </summary>
    [Serializable]
    internal abstract class ExchangeProxyAddressesParameterBase<T> : MultiValuedExchangeParameter<T>
        where T : AdmExchangeProxyAddress
    {
        protected ExchangeProxyAddressesParameterBase(string directoryPropertyName)
            : base(directoryPropertyName)
        {
        }

        protected override string ConvertItemToPropertyListValue(object itemValue, PropertyListSerializationContext context)
        {
            if (itemValue == null)
                throw new ArgumentNullException("itemValue");

            // The cast throws an InvalidCastException if the item is not a T.
            return ((T)itemValue).ToString();
        }

        protected override object ConvertPropertyListValueToItem(string propertyListValue, PropertyListSerializationContext context)
        {
            if (propertyListValue == null)
                throw new ArgumentNullException("propertyListValue");

            // The cast throws if Parse returns an address of a type other than T.
            return (T)AdmExchangeProxyAddress.Parse(propertyListValue);
        }

        protected override object ResolveValueReferencesInValue(
            object item, ResolveValueReferenceContext context, string parameterDisplayNameArg, List<string> warnings)
        {
            // A resolver is created on every call. A null item returns null without adding a
            // warning.
            return ExchangeParameterValueReferenceResolver.Create(
                typeof(T)
            ).ResolveValueReferences(item, context, parameterDisplayNameArg, warnings);
        }
    }
}
