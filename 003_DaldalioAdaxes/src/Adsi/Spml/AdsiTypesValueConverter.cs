using System;
using System.Globalization;
using System.Xml;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Spml2Library.Profiles.Dsml;

namespace Daldalio.Adaxes.Adsi.Spml
{
    /// <summary>
    ///     Converts values of standard .NET types to SPML attribute values.
    /// </summary>
    public class AdsiTypesValueConverter : DsmlValueConverter
    {
        /// <summary>
        /// Converts the property value to a SPML value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="type">The XSD type of the value.</param>
        /// <returns>
        /// The converted value or <c>null</c> if it cannot be converted using this converter.
        /// </returns>
        protected override string ConvertToString(object value, string type)
        {
            // A null value gives null, which the base converter treats as not convertible.
            if (value == null)
            {
                return null;
            }
			
			long longVariable;

            // An unboxing cast only succeeds when the boxed value is exactly a long. Boxed int or
            // other types throw InvalidCastException and fall through to the IConvertible path.
            try
            {
                longVariable = (long)value;
                return XmlConvert.ToString(longVariable);
            }
            catch (InvalidCastException)
            {
            }

            // Covers int, short, string and similar types. A string that is not numeric, or a
            // value outside the long range, throws from ToInt64 instead of reaching the
            // large-integer branch.
            IConvertible convertableValue = value as IConvertible;
            if (convertableValue != null)
            {
                // The invariant culture keeps number parsing independent of the server locale; for
                // example "1234" gives 1234.
                longVariable =
                    convertableValue.ToInt64(CultureInfo.InvariantCulture);
                return XmlConvert.ToString(longVariable);
            }

            // Reached only for values that are neither long nor IConvertible, such as the COM
            // large-integer object.
            IADsLargeInteger communicationValue = value as IADsLargeInteger;
            if (communicationValue != null)
            {
				AdsLargeInteger wrapper = new AdsLargeInteger(communicationValue);
                return wrapper.ToString();
            }

            // Any other type is rejected with an exception, not with null.
            string message = String.Format(
                CultureInfo.CurrentCulture,
                Strings.ErrorCanNotConvertTypeTemplate,
                value.GetType(),
                "long");
            
            throw new NotSupportedException(message);
        }

        /// <summary>
        /// Converts the SPML value to an ADSI COM value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="type">The XSD type of the value.</param>
        /// <returns>
        /// The converted value or <c>null</c> if it cannot be converted using this converter.
        /// </returns>
        protected override object ConvertToObject(string value, string type)
        {
            // An empty or null SPML value maps to null, not to a zero large integer.
            if (String.IsNullOrEmpty(value))
            {
                return null;
            }

            // Every non-empty value becomes a large-integer object, even one that would fit in an
            // int.
            AdsLargeInteger comValue = new AdsLargeInteger(value);
            return comValue;
        }

        /// <summary>
        /// Indicates that the converter supports the specified SPML type.
        /// </summary>
        /// <param name="type">The XSD type.</param>
        /// <returns><c>true</c> if the type is supported.</returns>
        protected override bool CanConvert(string type)
        {
            // Only the XSD type "long" is handled, compared without regard to case after
            // GetXsdType processes the name.
            if (String.IsNullOrEmpty(type))
            {
                return false;
            }

            string xsdType = DsmlValueConverter.GetXsdType(type);
            return StringComparer.OrdinalIgnoreCase.Equals("long", xsdType);
        }
    }
}
