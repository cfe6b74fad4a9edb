using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Globalization;
using Daldalio.Spml2Library.Resources;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	/// <summary>
	/// A helper class for dealing with the convertation
	/// of some of the standard DSML types
	/// </summary>
	public class DefaultDsmlValueConverter : DsmlValueConverter
	{

		/// <summary>
		/// <c>anyURI</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeAnyUri = "anyURI";

		/// <summary>
		/// <c>base64Binary</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeBase64Binary = "base64Binary";

		/// <summary>
		/// <c>boolean</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeBoolean = "boolean";

		/// <summary>
		/// <c>byte</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeByte = "byte";

		/// <summary>
		/// <c>date</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeDate = "date";

		/// <summary>
		/// <c>dateTime</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeDateTime = "dateTime";

		/// <summary>
		/// <c>decimal</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeDecimal = "decimal";

		/// <summary>
		/// <c>double</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeDouble = "double";

		/// <summary>
		/// <c>ENTITY</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeEntity = "ENTITY";

		/// <summary>
		/// <c>float</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeFloat = "float";

		/// <summary>
		/// <c>gDay</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeGDay = "gDay";

		/// <summary>
		/// <c>gMonth</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeGMonth = "gMonth";

		/// <summary>
		/// <c>gMonthDay</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeGMonthDay = "gMonthDay";

		/// <summary>
		/// <c>gYear</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeGYear = "gYear";

		/// <summary>
		/// <c>gYearMonth</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeGYearMonth = "gYearMonth";

		/// <summary>
		/// <c>hexBinary</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeHexBinary = "hexBinary";

		/// <summary>
		/// <c>ID</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeId = "ID";

		/// <summary>
		/// <c>IDREF</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeIdRef = "IDREF";

		/// <summary>
		/// <c>int</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeInt = "int";

		/// <summary>
		/// <c>integer</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeInteger = "integer";

		/// <summary>
		/// <c>language</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeLanguage = "language";

		/// <summary>
		/// <c>long</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeLong = "long";

		/// <summary>
		/// <c>Name</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeName = "Name";

		/// <summary>
		/// <c>NCName</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeNCName = "NCName";

		/// <summary>
		/// <c>negativeInteger</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeNegativeInteger = "negativeInteger";

		/// <summary>
		/// <c>NMTOKEN</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeNMToken = "NMTOKEN";

		/// <summary>
		/// <c>normalizedString</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeNormalizedString = "normalizedString";

		/// <summary>
		/// <c>nonNegativeInteger</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeNonNegativeInteger = "nonNegativeInteger";

		/// <summary>
		/// <c>nonPositiveInteger</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeNonPositiveInteger = "nonPositiveInteger";

		/// <summary>
		/// <c>NOTATION</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeNotation = "NOTATION";

		/// <summary>
		/// <c>positiveInteger</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypePositiveInteger = "positiveInteger";

		/// <summary>
		/// <c>QName</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeQName = "QName";

		/// <summary>
		/// <c>duration</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeDuration = "duration";

		/// <summary>
		/// <c>string</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeString = "string";

		/// <summary>
		/// <c>short</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeShort = "short";

		/// <summary>
		/// <c>time</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeTime = "time";

		/// <summary>
		/// <c>token</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeToken = "token";

		/// <summary>
		/// <c>unsignedByte</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeUnsignedByte = "unsignedByte";

		/// <summary>
		/// <c>unsignedInt</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeUnsignedInt = "unsignedInt";

		/// <summary>
		/// <c>unsignedLong</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeUnsignedLong = "unsignedLong";

		/// <summary>
		/// <c>unsignedShort</c> type string constant, as defined by the XML schema recommendations.
		/// </summary>
		public const string XsdTypeUnsignedShort = "unsignedShort";

		/// <summary>
		/// This is the single shared instance. The constructor is private and the converters are
		/// never changed after construction, so callers share one read-only table.
		/// </summary>
		static readonly DefaultDsmlValueConverter instance = new DefaultDsmlValueConverter();

		readonly Dictionary<string, SimpleTypeConverter> converters;

		readonly SimpleTypeConverter defaultConverter;

		#region private classes
		abstract class SimpleTypeConverter
		{
			protected SimpleTypeConverter()
			{
			}

			public abstract XmlTypeCode TypeCode { get; }

			public abstract string ConvertToString(object value);

			public abstract object ConvertToObject(string value);

			/// <summary>
			/// This exception signals a CLR type that cannot be converted, as opposed to the Format
			/// or Overflow exceptions thrown for bad values.
			/// </summary>
			protected static Exception CreateCanNotConvertException(Type sourceType, string targetXmlType)
			{
				return new NotSupportedException(string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorCanNotConvertTypeTemplate,
					sourceType.FullName,
					targetXmlType)
				);
			}
		}

		class DefaultSimpleTypeConverter : SimpleTypeConverter
		{
			private XmlTypeCode typeCode;

			public DefaultSimpleTypeConverter(XmlTypeCode typeCode)
			{
				this.typeCode = typeCode;
			}

			public override XmlTypeCode TypeCode
			{
				get
				{
					return this.typeCode;
				}
			}

			public override string ConvertToString(object value)
			{
				if (value == null)
					return null;

				byte[] bytes = value as byte[];
				if (bytes != null)
				{
					// A byte array is written as base64 even under a textual type such as string,
					// so binary values for unknown types survive as text.
					return Convert.ToBase64String(bytes);
				}
				else
				{
					// Any non-binary object is formatted by its TypeDescriptor converter, so
					// values of unregistered types such as Uri or Guid still produce text. That
					// converter's own formatting rules apply.
					return TypeDescriptor.GetConverter(value).ConvertToString(value);
				}
			}

			public override object ConvertToObject(string value)
			{
				// Reading never interprets the text, so values of unknown or textual types come
				// back as the same string.
				return value;
			}
		}

		class Base64SimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.Base64Binary;
				}
			}

			public override string ConvertToString(object value)
			{
				// A string is taken to be base64 text already and is passed through unchanged,
				// without any check.
				if (value.GetType() == typeof(string))
					return (string)value;

				byte[] byteArray = value as byte[];
				if (!(value is byte[]))
				{
					throw CreateCanNotConvertException(value.GetType(), XsdTypeBase64Binary);
				}
				return Convert.ToBase64String(byteArray);
			}

			public override object ConvertToObject(string value)
			{
				// Malformed base64 text throws FormatException from Convert.FromBase64String.
				return Convert.FromBase64String(value);
			}
		}

		class BooleanSimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.Boolean;
				}
			}

			public override string ConvertToString(object value)
			{
				// The type check is exact, so only a boxed bool is accepted and a "true" string is
				// rejected. XmlConvert writes lowercase "true" or "false".
				if (value.GetType() != typeof(bool))
				{
					throw CreateCanNotConvertException(value.GetType(), XsdTypeBoolean);
				}
				return XmlConvert.ToString((bool)value);
			}

			public override object ConvertToObject(string value)
			{
				// XmlConvert accepts "true", "false", "1" and "0", trimming surrounding
				// whitespace.
				return XmlConvert.ToBoolean(value);
			}
		}

		class DateSimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.Date;
				}
			}

			const string dateFormat = "yyyy-MM-dd";

			public override string ConvertToString(object value)
			{
				if (value.GetType() != typeof(DateTime))
				{
					throw CreateCanNotConvertException(value.GetType(), XsdTypeDate);
				}
				// Only the date part is written, so any time of day and time zone are dropped. For
				// example, 2020-03-05 14:00 becomes "2020-03-05".
				return XmlConvert.ToString((DateTime)value, dateFormat);
			}

			public override object ConvertToObject(string value)
			{
				return XmlConvert.ToDateTime(value, dateFormat);
			}
		}

		class DateTimeSimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.DateTime;
				}
			}

			/// <summary>
			/// The zzzzzz specifier writes the offset as "+hh:mm", taken from the local zone.
			/// Reading requires this exact pattern, so a value ending in "Z" or carrying fractional
			/// seconds fails to parse.
			/// </summary>
			const string dateFormat = "yyyy-MM-ddTHH:mm:sszzzzzz";

			public override string ConvertToString(object value)
			{
				if (value.GetType() != typeof(DateTime))
				{
					throw CreateCanNotConvertException(value.GetType(), XsdTypeDateTime);
				}
				return XmlConvert.ToString((DateTime)value, dateFormat);
			}

			public override object ConvertToObject(string value)
			{
				return XmlConvert.ToDateTime(value, dateFormat);
			}
		}

		class DecimalSimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.Decimal;
				}
			}

			public override string ConvertToString(object value)
			{
				decimal v;
				// The unboxing cast succeeds only when the boxed value is exactly a decimal. Any
				// other boxed numeric type, such as an int, throws InvalidCastException and goes
				// through IConvertible instead.
				try
				{
					v = (decimal)value;
				}
				catch (InvalidCastException)
				{
					IConvertible iconv = value as IConvertible;
					if (!(value is IConvertible))
					{
						throw CreateCanNotConvertException(value.GetType(), XsdTypeDecimal);
					}
					// The invariant culture keeps IConvertible conversions independent of the
					// current thread culture. A string value is parsed here as well, so "1.5"
					// works but "1,5" does not.
					v = iconv.ToDecimal(CultureInfo.InvariantCulture);
				}
				return XmlConvert.ToString(v);
			}

			public override object ConvertToObject(string value)
			{
				return XmlConvert.ToDecimal(value);
			}
		}

		class DoubleSimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.Double;
				}
			}

			public override string ConvertToString(object value)
			{
				double v;
				try
				{
					v = (double)value;
				}
				catch (InvalidCastException)
				{
					IConvertible iconv = value as IConvertible;
					if (!(value is IConvertible))
					{
						throw CreateCanNotConvertException(value.GetType(), XsdTypeDouble);
					}
					v = iconv.ToDouble(CultureInfo.InvariantCulture);
				}
				return XmlConvert.ToString(v);
			}

			public override object ConvertToObject(string value)
			{
				return XmlConvert.ToDouble(value);
			}
		}

		class FloatSimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.Float;
				}
			}

			public override string ConvertToString(object value)
			{
				float v;
				try
				{
					v = (float)value;
				}
				catch (InvalidCastException)
				{
					IConvertible iconv = value as IConvertible;
					if (!(value is IConvertible))
					{
						throw CreateCanNotConvertException(value.GetType(), XsdTypeFloat);
					}
					v = iconv.ToSingle(CultureInfo.InvariantCulture);
				}
				return XmlConvert.ToString(v);
			}

			public override object ConvertToObject(string value)
			{
				return XmlConvert.ToSingle(value);
			}
		}

		class HexBinarySimpleTypeConverter : SimpleTypeConverter
		{
			static char[] ByteToHexXlat = {
				'0', '1', '2', '3', '4', '5', '6', '7',
				'8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
			};

			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.HexBinary;
				}
			}

			public override string ConvertToString(object value)
			{
				byte[] byteArray = value as byte[];
				if (byteArray == null)
				{
					throw CreateCanNotConvertException(value.GetType(), XsdTypeHexBinary);
				}

				StringBuilder result = new StringBuilder(byteArray.Length * 2);
				// Setting Length fills the builder with placeholder characters, so the
				// loop can write by index without appending. Length is exactly byteArray.Length
				// * 2 here, and every slot is overwritten. For example, { 0x1F, 0xA0 } becomes
				// "1FA0".
				result.Length = byteArray.Length * 2; // to speed up the loop
				for (int i = 0; i < byteArray.Length; ++i)
				{
					byte v = byteArray[i];
					// The high nibble comes first, so 0x1F becomes '1' then 'F'. Output is always
					// uppercase.
					result[i * 2] = ByteToHexXlat[v >> 4 & 0xF];
					result[i * 2 + 1] = ByteToHexXlat[v & 0xF];
				}
				return result.ToString();
			}

			public override object ConvertToObject(string value)
			{
				// Each byte needs two hex digits, so a string of odd length is rejected before
				// anything is decoded. An empty string yields an empty array.
				if (value.Length % 2 != 0)
				{
					throw new FormatException(Strings.ErrorHexStringLength);
				}

				byte[] bytes = new byte[value.Length / 2];
				for (int i = 0; i < bytes.Length; ++i)
				{
					// Shifting by 4 puts the first digit in the high nibble, as in the encoder:
					// "7f" gives 0x70 + 0x0F = 0x7F. The sum never exceeds 0xFF, so the byte
					// addition cannot wrap.
					byte b = (byte)(HexCharToByte(value[i * 2]) << 4);
					b += HexCharToByte(value[i * 2 + 1]);
					bytes[i] = b;
				}

				return bytes;
			}

			/// <summary>
			/// This accepts both uppercase and lowercase digits, although ConvertToString only ever
			/// writes uppercase. Any other character throws ArgumentException rather than
			/// FormatException.
			/// </summary>
			private static byte HexCharToByte(char c)
			{
				if (c >= '0' && c <= '9')
				{
					return (byte)(c - '0');
				}
				if (c >= 'A' && c <= 'F')
				{
					return (byte)(c - 'A' + 0xA);
				}
				if (c >= 'a' && c <= 'f')
				{
					return (byte)(c - 'a' + 0xA);
				}
				throw new ArgumentException(Strings.ErrorSymbolNotHexDigit);
			}
		}

		class Int32SimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.Int;
				}
			}

			public override string ConvertToString(object value)
			{
				int v;
				try
				{
					v = (int)value;
				}
				catch (InvalidCastException)
				{
					IConvertible iconv = value as IConvertible;
					if (!(value is IConvertible))
					{
						throw CreateCanNotConvertException(value.GetType(), XsdTypeInt);
					}
					// IConvertible.ToInt32 rounds fractional values and throws OverflowException
					// when the value is out of range. For example, 3.7 becomes 4 and 3000000000L
					// throws.
					v = iconv.ToInt32(CultureInfo.InvariantCulture);
				}
				return XmlConvert.ToString(v);
			}

			public override object ConvertToObject(string value)
			{
				return XmlConvert.ToInt32(value);
			}
		}

		class Int64SimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.Long;
				}
			}

			public override string ConvertToString(object value)
			{
				long v;
				try
				{
					v = (long)value;
				}
				catch (InvalidCastException)
				{
					IConvertible iconv = value as IConvertible;
					if (!(value is IConvertible))
					{
						throw CreateCanNotConvertException(value.GetType(), XsdTypeLong);
					}
					v = iconv.ToInt64(CultureInfo.InvariantCulture);
				}
				return XmlConvert.ToString(v);
			}

			public override object ConvertToObject(string value)
			{
				return XmlConvert.ToInt64(value);
			}
		}

		class Int16SimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.Short;
				}
			}

			public override string ConvertToString(object value)
			{
				short v;
				try
				{
					v = (short)value;
				}
				catch (InvalidCastException)
				{
					IConvertible iconv = value as IConvertible;
					if (!(value is IConvertible))
					{
						throw CreateCanNotConvertException(value.GetType(), XsdTypeShort);
					}
					// A value outside -32768 to 32767 throws OverflowException here, rather than
					// the NotSupportedException used for types that cannot be converted at all.
					v = iconv.ToInt16(CultureInfo.InvariantCulture);
				}
				return XmlConvert.ToString(v);
			}

			public override object ConvertToObject(string value)
			{
				return XmlConvert.ToInt16(value);
			}
		}

		class ByteSimpleTypeConverter : SimpleTypeConverter
		{
			private XmlTypeCode typeCode;
			public ByteSimpleTypeConverter(XmlTypeCode typeCode)
			{
				this.typeCode = typeCode;
			}

			public override XmlTypeCode TypeCode
			{
				get
				{
					return this.typeCode;
				}
			}

			public override string ConvertToString(object value)
			{
				byte v;
				try
				{
					v = (byte)value;
				}
				catch (InvalidCastException)
				{
					IConvertible iconv = value as IConvertible;
					if (!(value is IConvertible))
					{
						// This error reports the unsignedByte name, whichever
						// registration was requested.
						throw CreateCanNotConvertException(value.GetType(), XsdTypeUnsignedByte);
					}
					// Negative values and values above 255 throw OverflowException.
					v = iconv.ToByte(CultureInfo.InvariantCulture);
				}
				return XmlConvert.ToString(v);
			}
			public override object ConvertToObject(string value)
			{
				return XmlConvert.ToByte(value);
			}
		}

		class SByteSimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.Byte;
				}
			}

			public override string ConvertToString(object value)
			{
				sbyte v;
				try
				{
					v = (sbyte)value;
				}
				catch (InvalidCastException)
				{
					IConvertible iconv = value as IConvertible;
					if (!(value is IConvertible))
					{
						throw CreateCanNotConvertException(value.GetType(), XsdTypeByte);
					}
					v = iconv.ToSByte(CultureInfo.InvariantCulture);
				}
				return XmlConvert.ToString(v);
			}

			public override object ConvertToObject(string value)
			{
				return XmlConvert.ToSByte(value);
			}
		}

		class UInt16SimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.UnsignedShort;
				}
			}

			public override string ConvertToString(object value)
			{
				ushort v;
				try
				{
					v = (ushort)value;
				}
				catch (InvalidCastException)
				{
					IConvertible iconv = value as IConvertible;
					if (!(value is IConvertible))
					{
						throw CreateCanNotConvertException(value.GetType(), XsdTypeUnsignedShort);
					}
					// The unsigned converters reject negative inputs with OverflowException. For
					// example, -1 cannot become a ushort.
					v = iconv.ToUInt16(CultureInfo.InvariantCulture);
				}
				return XmlConvert.ToString(v);
			}

			public override object ConvertToObject(string value)
			{
				return XmlConvert.ToUInt16(value);
			}
		}

		class UInt32SimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.UnsignedInt;
				}
			}

			public override string ConvertToString(object value)
			{
				uint v;
				try
				{
					v = (uint)value;
				}
				catch (InvalidCastException)
				{
					IConvertible iconv = value as IConvertible;
					if (!(value is IConvertible))
					{
						throw CreateCanNotConvertException(value.GetType(), XsdTypeUnsignedInt);
					}
					v = iconv.ToUInt32(CultureInfo.InvariantCulture);
				}
				return XmlConvert.ToString(v);
			}

			public override object ConvertToObject(string value)
			{
				return XmlConvert.ToUInt32(value);
			}
		}

		class UInt64SimpleTypeConverter : SimpleTypeConverter
		{
			public override XmlTypeCode TypeCode
			{
				get
				{
					return XmlTypeCode.UnsignedLong;
				}
			}

			public override string ConvertToString(object value)
			{
				ulong v;
				try
				{
					v = (ulong)value;
				}
				catch (InvalidCastException)
				{
					IConvertible iconv = value as IConvertible;
					if (!(value is IConvertible))
					{
						throw CreateCanNotConvertException(value.GetType(), XsdTypeUnsignedLong);
					}
					v = iconv.ToUInt64(CultureInfo.InvariantCulture);
				}
				return XmlConvert.ToString(v);
			}

			public override object ConvertToObject(string value)
			{
				return XmlConvert.ToUInt64(value);
			}
		}
		#endregion

		private DefaultDsmlValueConverter()
		{
			this.converters = BuildConverters();
			this.defaultConverter = new DefaultSimpleTypeConverter(XmlTypeCode.None);
		}

		/// <summary>
		/// Converts given value to its DSML string representation
		/// </summary>
		/// <param name="type">DSML type of the value</param>
		protected override string ConvertToString(object value, string type)
		{
			// A null value maps to null for every type without looking up a converter. The typed
			// converters therefore never receive null.
			if (value == null)
				return null;

			return GetConverter(type).ConvertToString(value);
		}

		/// <summary>
		/// The opposite to ConvertToString
		/// </summary>
		/// <param name="value">
		/// DSML string representation of the value
		/// </param>
		/// <param name="type">DSML type of the value</param>
		protected override object ConvertToObject(string value, string type)
		{
			if (value == null)
				return null;

			return GetConverter(type).ConvertToObject(value);
		}

		protected override bool CanConvert(string type)
		{
			// This always returns true because unknown types fall back to the default text
			// converter instead of failing.
			return true;
		}

		#region public members

		/// <summary>
		/// Converter instance
		/// </summary>
		public static DefaultDsmlValueConverter Instance
		{
			get { return DefaultDsmlValueConverter.instance; }
		}

		/// <summary>
		/// Gets the type code for the specified type
		/// </summary>
		public XmlTypeCode GetTypeCode(string type)
		{
			return GetConverter(type).TypeCode;
		}

		#endregion

		static Dictionary<string, SimpleTypeConverter> BuildConverters()
		{
			return new Dictionary<string, SimpleTypeConverter>()
			{
				{string.Empty, new DefaultSimpleTypeConverter(XmlTypeCode.String)},

				{XsdTypeAnyUri, new DefaultSimpleTypeConverter(XmlTypeCode.AnyUri)},
				{XsdTypeBase64Binary, new Base64SimpleTypeConverter()},
				{XsdTypeByte, new SByteSimpleTypeConverter()},
				{XsdTypeBoolean, new BooleanSimpleTypeConverter()},
				{XsdTypeDate, new DateSimpleTypeConverter()},
				{XsdTypeDateTime, new DateTimeSimpleTypeConverter()},
				{XsdTypeDecimal, new DecimalSimpleTypeConverter()},
				{XsdTypeDouble, new DoubleSimpleTypeConverter()},
				{XsdTypeEntity, new DefaultSimpleTypeConverter(XmlTypeCode.Entity)},
				{XsdTypeFloat, new FloatSimpleTypeConverter()},
				{XsdTypeGDay, new DefaultSimpleTypeConverter(XmlTypeCode.GDay)},
				{XsdTypeGMonth, new DefaultSimpleTypeConverter(XmlTypeCode.GMonth)},
				{XsdTypeGMonthDay, new DefaultSimpleTypeConverter(XmlTypeCode.GMonthDay)},
				{XsdTypeGYear, new DefaultSimpleTypeConverter(XmlTypeCode.GYear)},
				{XsdTypeGYearMonth, new DefaultSimpleTypeConverter(XmlTypeCode.GYearMonth)},
				{XsdTypeHexBinary, new HexBinarySimpleTypeConverter()},
				{XsdTypeId, new DefaultSimpleTypeConverter(XmlTypeCode.Id)},				
				{XsdTypeIdRef, new DefaultSimpleTypeConverter(XmlTypeCode.Idref)},				
				{XsdTypeInt, new Int32SimpleTypeConverter()},
				{XsdTypeInteger, new DefaultSimpleTypeConverter(XmlTypeCode.Integer)},
				{XsdTypeLanguage, new DefaultSimpleTypeConverter(XmlTypeCode.Language)},
				{XsdTypeLong, new Int64SimpleTypeConverter()},
				{XsdTypeName, new DefaultSimpleTypeConverter(XmlTypeCode.Name)},
				{XsdTypeNCName, new DefaultSimpleTypeConverter(XmlTypeCode.NCName)},
				{XsdTypeNegativeInteger, new DefaultSimpleTypeConverter(XmlTypeCode.NegativeInteger)},
				{XsdTypeNMToken, new DefaultSimpleTypeConverter(XmlTypeCode.NmToken)},
				{XsdTypeNormalizedString, new DefaultSimpleTypeConverter(XmlTypeCode.NormalizedString)},
				{XsdTypeNonNegativeInteger, new DefaultSimpleTypeConverter(XmlTypeCode.NonNegativeInteger)},
				{XsdTypeNonPositiveInteger, new DefaultSimpleTypeConverter(XmlTypeCode.NonPositiveInteger)},
				{XsdTypeNotation, new DefaultSimpleTypeConverter(XmlTypeCode.Notation)},
				{XsdTypePositiveInteger, new DefaultSimpleTypeConverter(XmlTypeCode.PositiveInteger)},
				{XsdTypeQName, new DefaultSimpleTypeConverter(XmlTypeCode.QName)},
                {XsdTypeDuration, new DefaultSimpleTypeConverter(XmlTypeCode.Duration)},
				{XsdTypeString, new DefaultSimpleTypeConverter(XmlTypeCode.String)},
				{XsdTypeShort, new Int16SimpleTypeConverter()},                
				{XsdTypeTime, new DefaultSimpleTypeConverter(XmlTypeCode.Time)},
				{XsdTypeToken, new DefaultSimpleTypeConverter(XmlTypeCode.Token)},
				{XsdTypeUnsignedByte, new ByteSimpleTypeConverter(XmlTypeCode.UnsignedByte)},
				{XsdTypeUnsignedInt, new UInt32SimpleTypeConverter()},
				{XsdTypeUnsignedLong, new UInt64SimpleTypeConverter()},
				{XsdTypeUnsignedShort, new UInt16SimpleTypeConverter()}
			};
		}

		private SimpleTypeConverter GetConverter(string type)
		{
			// A null type never reaches the dictionary, because TryGetValue throws on a null key.
			// It gets the default converter with XmlTypeCode.None, so GetTypeCode(null) returns
			// None rather than String.
			if (type == null)
				return this.defaultConverter;

			// GetXsdType is not part of this class. Whatever key it returns is matched exactly
			// against the constants registered in BuildConverters.
			string typeKey = GetXsdType(type);

			SimpleTypeConverter converter;
			if (this.converters.TryGetValue(typeKey, out converter))
			{
				return converter;
			}
			else
			{
				// An unknown type name gets the same default converter as null. It converts values
				// to plain text and reports XmlTypeCode.None, so it does not throw.
				return this.defaultConverter;
			}
		}
	}
}
