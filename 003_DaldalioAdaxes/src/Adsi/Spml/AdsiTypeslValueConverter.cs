using System;
using System.Globalization;
using System.Xml;
using Daldalio.Spml2Library.Profiles.Dsml;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Adsi.Spml
{
	// an example of extending the converter to add support for ADSI data types
	//
	public class AdsiTypeslValueConverter : DsmlValueConverter
	{
		// Converts the value object to a SPML string presentation.
		//
		// value        an object to represent in SPML, 
		//              may be <c>null</c> or <c>DBNull.Value</c>
		// type         an object's XSD type, may be <c>null</c> or empty for string 
		// result       the object presentation for using in SPML (textual, XML)
		//
		protected override string ConvertToString(object value, string type)
		{
			if (value == null)
			{
				return null;
			}

			long lrg;

			try
			{
				// The unboxing cast succeeds only for a boxed long; a boxed int or other numeric
				// type throws InvalidCastException and takes the IConvertible path.
				lrg = (long)value;
			}
			catch (InvalidCastException)
			{
				IConvertible conv = value as IConvertible;
				if (conv != null)
				{
					// Invariant culture keeps string inputs parsed the same regardless of the
					// server locale; a non-numeric string throws FormatException, which is not
					// caught here.
					lrg = conv.ToInt64(CultureInfo.InvariantCulture);
				}
				else
				{
					// The ADSI large-integer COM object is not IConvertible, so it is checked only
					// after the numeric paths fail.
					IADsLargeInteger lrgADSI = value as IADsLargeInteger;

					if (lrgADSI != null)
					{
						AdsLargeInteger lrgADSIConv = new AdsLargeInteger(lrgADSI);

						return lrgADSIConv.ToString();
					}

					string msg = string.Format(CultureInfo.CurrentCulture, Strings.ErrorCanNotConvertTypeTemplate, value.GetType(), "long");
					throw new NotSupportedException(msg);
				}
			}
			// XmlConvert gives the culture-independent xsd:long form, for example -5 becomes "-5".
			return XmlConvert.ToString(lrg);
		}

		// Converts the string presentation to an object value.
		//
		// strValue     a string presentation of the object, 
		//              may be <c>null</c> or empty
		// type         an object's XSD type, may be <c>null</c> or empty for string 
		// result       the object's presentation (value) converted from the string
		//
		protected override object ConvertToObject(string strValue, string type)
		{
			if (String.IsNullOrEmpty(strValue))
			{
				return null;
			}

			// Non-empty text always yields an AdsLargeInteger, never a plain long.
			AdsLargeInteger lrg = new AdsLargeInteger(strValue);

			return lrg;
		}

		// Checks whether the converter is able to convert an object of the type.
		//
		// type         a XSD value 
		// result       <c>true</c> if the type is supported
		//
		protected override bool CanConvert(string type)
		{
			if (string.IsNullOrEmpty(type))
			{
				return false;
			}

			string xsdType = DsmlValueConverter.GetXsdType(type);

			// Only the xsd "long" type is handled, compared without regard to case.
			return StringComparer.OrdinalIgnoreCase.Equals("long", xsdType);
		}
	}
}
