/*
 * Stores an Exchange parameter's value in the property list as XML produced by the serialization
 * helper, and rebuilds it from that stored form. Default values are never written or read, since
 * both hooks return null.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [Serializable]
    internal abstract class XmlSerializableExchangeParameter : SingleValueExchangeParameter
    {
        protected XmlSerializableExchangeParameter(string directoryPropertyName) : base(directoryPropertyName)
        {
        }

        protected override object ConvertToPropertyListValue(object value, PropertyListSerializationContext context)
        {
            return XmlSerializationHelper.SerializeObject(value);
        }

        protected override object ConvertFromPropertyListValue(object propertyListValue, PropertyListSerializationContext context)
        {
            // The stored value must be a byte array; any other type makes this cast throw.
            return XmlSerializationHelper.DeserializeObject((byte[])propertyListValue);
        }

        protected override string SerializeDefaultValue(object defaultValueToSerialize)
        {
            return null;
        }

        protected override object DeserializeDefaultValue(string serializedDefaultValue)
        {
            return null;
        }
    }
}
