/*
 * Converts .NET values to and from the object arrays stored in directory attributes, choosing the
 * representation from the attribute's base SyntaxType. GetConvertor inspects the element type and
 * returns one of the nested convertor subclasses, each of which switches on syntax.GetBaseSyntax()
 * and throws SerializationException for syntaxes it does not handle. Scalar convertors always
 * produce or read a one-element array, while ArrayConvertor fans out over elements by asking
 * GetConvertor for a per-item convertor. A single formatter handed in at creation is shared
 * through Serialize and Deserialize whenever a value is stored under Binary syntax, and it is
 * passed down to the per-item convertors.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Resources;
using Daldalio.Serialization;

using IFormatter = Daldalio.Serialization.IFormatter;

namespace Daldalio.Adaxes.Directory.Serialization
{
	internal abstract class DataTypeConvertor
	{
		/// <summary>
		/// Used only by Serialize and Deserialize; ArrayConvertor reads it directly to hand the
		/// same formatter to its per-item convertor.
		/// </summary>
		private readonly IFormatter formatter;

		#region Constructors

		protected DataTypeConvertor(IFormatter formatter)
		{
			this.formatter = formatter;
		}

		#endregion

		public abstract object[] ConvertToDirectoryType(object value, SyntaxType syntax);
		public abstract object ConvertFromDirectoryType(object[] values, SyntaxType syntax);

		/// <summary>
		/// The order of the checks matters: byte[] is tested before IsArray so that a binary blob
		/// stays one value instead of becoming an array of bytes, and Guid and enums are tested
		/// before the TypeCode switch because a Guid reports TypeCode.Object and an enum reports
		/// the TypeCode of its underlying integer type.
		/// </summary>
		public static DataTypeConvertor GetConvertor(Type elementType, IFormatter defaultFormatter)
		{
			if (elementType == typeof(byte[]))
			{
				return new BinaryConvertor(defaultFormatter);
			}

			if (elementType.IsArray)
			{
				return new ArrayConvertor(defaultFormatter, elementType.GetElementType());
			}

			if (elementType == typeof(Guid))
			{
				return new GuidConvertor(defaultFormatter);
			}

			if (elementType.IsEnum)
			{
				return new EnumConvertor(elementType, defaultFormatter);
			}

			// Types such as long, double or decimal are not in the integer cases, so they fall
			// through to the default branch and, being serializable, end up in
			// SerializableConvertor and can only be stored as Binary.
			TypeCode typeCode = Type.GetTypeCode(elementType);
			switch (typeCode)
			{
				case TypeCode.DateTime:
					return new DateTimeConvertor(defaultFormatter);

				case TypeCode.Boolean:
					return new BooleanConvertor(defaultFormatter);

				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
					return new IntegerConvertor(elementType, defaultFormatter);

				case TypeCode.String:
					return new StringConvertor(defaultFormatter);
					
				default:
					// IXmlSerializable wins over IsSerializable, so a type that is both is written
					// through the XML helper rather than the formatter.
					foreach (Type supportIf in elementType.GetInterfaces())
					{
						if (supportIf == typeof(IXmlSerializable))
							return new XmlSerializableConvertor(defaultFormatter);
					}
					if ((elementType.IsSerializable) || (elementType.IsInterface))
						return new SerializableConvertor(defaultFormatter);

					throw new SerializationException(
						 string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ErrorMemberCanNotSerializedInAttributeTemplate, elementType.FullName));
			}
		}

		#region Public methods

		/// <summary>
		/// Returns null for a null value, so a Binary conversion of null yields a one-element array
		/// holding null.
		/// </summary>
		protected byte[] Serialize(object serializableObject)
		{
			if (serializableObject == null)
				return null;

			using (MemoryStream ms = new MemoryStream())
			{
				formatter.Serialize(ms, serializableObject);
				return ms.ToArray();
			}
		}

		protected object Deserialize(byte[] serializedData)
		{
			using (MemoryStream ms = new MemoryStream(serializedData))
			{
				return formatter.Deserialize(ms);
			}
		}

		#endregion

		private class BinaryConvertor : DataTypeConvertor
		{
			#region Constructors

			public BinaryConvertor(IFormatter formatter)
				: base(formatter)
			{
			}

			#endregion		

			/// <summary>
			/// The byte array is passed through as the single attribute value without copying or
			/// re-encoding; any other syntax is rejected.
			/// </summary>
			public override object[] ConvertToDirectoryType(object value, SyntaxType syntax)
			{
				byte[] serializableObject = (byte[])value;

				if (syntax.GetBaseSyntax() == SyntaxType.Binary)
				{
					return new object[] { serializableObject };
				}

				throw new SerializationException(
					String.Format(
						CultureInfo.CurrentCulture,
						DirectoryStrings.ErrorInstanceCanNotSerializedInPropertyTemplate,
						typeof(byte[]), syntax));
			}

			public override object ConvertFromDirectoryType(object[] values, SyntaxType syntax)
			{
				// Only the first value is returned, so any further values in a multi-valued
				// attribute are ignored.
				if (syntax.GetBaseSyntax() == SyntaxType.Binary)
				{
					return values[0];
				}

				throw new SerializationException(
					String.Format(
						CultureInfo.CurrentCulture,
						DirectoryStrings.ErrorInstanceCanNotDeserializedFromPropertyTemplate,
						typeof(byte[]), syntax));
			}
		}

		private class BooleanConvertor : DataTypeConvertor
		{
			#region Constructors

			public BooleanConvertor(IFormatter formatter)
				: base(formatter)
			{
			}

			#endregion		

			public override object[] ConvertToDirectoryType(object value, SyntaxType syntax)
			{
				bool sourceValue = (bool)value;
				object replacedValue;

				switch (syntax.GetBaseSyntax())
				{
					case SyntaxType.String:
						replacedValue = sourceValue.ToString(CultureInfo.InvariantCulture);
						break;

					case SyntaxType.Boolean:
						replacedValue = sourceValue;
						break;

					case SyntaxType.Int32:
						// Stored as 1 for true and 0 for false.
						replacedValue = sourceValue ? 1 : 0;
						break;

					case SyntaxType.Binary:
						replacedValue = Serialize(sourceValue);
						break;

					default:
						throw new SerializationException(
							String.Format(
								CultureInfo.CurrentCulture,
								DirectoryStrings.ErrorInstanceCanNotSerializedInPropertyTemplate,
								typeof(bool), syntax));
				}

				return new object[] { replacedValue };
			}

			public override object ConvertFromDirectoryType(object[] values, SyntaxType syntax)
			{
				switch (syntax.GetBaseSyntax())
				{
					case SyntaxType.String:
						// Expects the text produced on the write side, which is "True" or "False";
						// bool.Parse also accepts other casings and surrounding whitespace, and
						// throws FormatException on anything else.
						return bool.Parse((string)values[0]);

					case SyntaxType.Boolean:
						return values[0];

					case SyntaxType.Int32:
						// Any non-zero value reads back as true, so a stored 5 becomes true, not
						// only 1.
						return ((int)values[0]) != 0;

					case SyntaxType.Binary:
						return Deserialize((byte[])values[0]);

					default:
						throw new SerializationException(
							String.Format(
								CultureInfo.CurrentCulture,
								DirectoryStrings.ErrorInstanceCanNotDeserializedFromPropertyTemplate,
								typeof(bool), syntax));
				}
			}
		}

		private class DateTimeConvertor : DataTypeConvertor
		{
			#region Constructors

			public DateTimeConvertor(IFormatter formatter)
				: base(formatter)
			{
			}

			#endregion		

			public override object[] ConvertToDirectoryType(object value, SyntaxType syntax)
			{
				DateTime sourceValue = (DateTime)value;
				object replacedValue;
				SyntaxType baseSyntax = syntax.GetBaseSyntax();

				switch (baseSyntax)
				{
					case SyntaxType.DateTime:
						replacedValue = sourceValue;
						break;

					case SyntaxType.Binary:
						replacedValue = Serialize(sourceValue);
						break;

					default:
						// String syntax is handled here rather than as its own case, and like the
						// other cases it uses the invariant culture so that the text parses back
						// the same way regardless of the current culture.
						if (baseSyntax == SyntaxType.String)
							replacedValue = sourceValue.ToString(CultureInfo.InvariantCulture);
						else
							throw new SerializationException(
								String.Format(
									CultureInfo.CurrentCulture,
									DirectoryStrings.ErrorInstanceCanNotSerializedInPropertyTemplate,
									typeof(DateTime), syntax));
						break;
				}

				return new object[] { replacedValue };
			}

			public override object ConvertFromDirectoryType(object[] values, SyntaxType syntax)
			{
				SyntaxType baseSyntax = syntax.GetBaseSyntax();

				switch (baseSyntax)
				{
					case SyntaxType.DateTime:
						return values[0];

					case SyntaxType.Binary:
						return Deserialize((byte[])values[0]);
				}

				if (baseSyntax == SyntaxType.String)
					return DateTime.Parse((string)values[0], CultureInfo.InvariantCulture);

				throw new SerializationException(
					String.Format(
						CultureInfo.CurrentCulture,
						DirectoryStrings.ErrorInstanceCanNotDeserializedFromPropertyTemplate,
						typeof(DateTime), syntax));
			}
		}

		private class EnumConvertor : DataTypeConvertor
		{
			/// <summary>
			/// Kept for Enum.Parse and Enum.ToObject on the read side and for error messages, since
			/// the boxed value alone is not available when reading.
			/// </summary>
			private readonly Type enumType;

			#region Constructors

			public EnumConvertor(Type enumType, IFormatter formatter)
				: base(formatter)
			{
				this.enumType = enumType;
			}

			#endregion

			public override object[] ConvertToDirectoryType(object value, SyntaxType syntax)
			{
				object replacedValue;

				switch (syntax.GetBaseSyntax())
				{
					case SyntaxType.String:
						// Writes the member name, for example "Read"; a combined flags value
						// writes as "Read, Write", which Enum.Parse also accepts on the way back.
						replacedValue = value.ToString();
						break;

					case SyntaxType.Int32:
						// This is an unboxing cast, so it succeeds only when the enum's underlying
						// type is int; other underlying types raise InvalidCastException here.
						replacedValue = (int)value;
						break;

					case SyntaxType.Binary:
						replacedValue = Serialize(value);
						break;

					default:
						throw new SerializationException(
							String.Format(
								CultureInfo.CurrentCulture,
								DirectoryStrings.ErrorInstanceCanNotSerializedInPropertyTemplate,
								enumType, syntax));
				}

				return new object[] { replacedValue };
			}

			public override object ConvertFromDirectoryType(object[] values, SyntaxType syntax)
			{
				switch (syntax.GetBaseSyntax())
				{
					case SyntaxType.String:
						return Enum.Parse(enumType, (string)values[0]);

					case SyntaxType.Int32:
						// Enum.ToObject accepts the boxed int and yields a value of enumType even
						// if the number matches no declared member.
						return Enum.ToObject(enumType, values[0]);

					case SyntaxType.Binary:
						return Deserialize((byte[])values[0]);

					default:
						throw new SerializationException(
							String.Format(
								CultureInfo.CurrentCulture,
								DirectoryStrings.ErrorInstanceCanNotDeserializedFromPropertyTemplate,
								enumType, syntax));
				}
			}
		}

		private class GuidConvertor : DataTypeConvertor
		{
			#region Constructors

			public GuidConvertor(IFormatter formatter)
				: base(formatter)
			{
			}

			#endregion		

			public override object[] ConvertToDirectoryType(object value, SyntaxType syntax)
			{
				Guid sourceValue = (Guid)value;
				object replacedValue;

				switch (syntax.GetBaseSyntax())
				{
					case SyntaxType.Binary:
						// Uses the Guid's own 16-byte layout instead of the formatter, and new
						// Guid(byte[]) on the read side reverses exactly this layout.
						replacedValue = sourceValue.ToByteArray();
						break;

					case SyntaxType.String:
						// Written in the default "D" format, 32 hex digits with hyphens, which the
						// Guid(string) constructor accepts on the read side.
						replacedValue = sourceValue.ToString();
						break;

					default:
						throw new SerializationException(
							String.Format(
								CultureInfo.CurrentCulture,
								DirectoryStrings.ErrorInstanceCanNotSerializedInPropertyTemplate,
								typeof(Guid), syntax));
				}

				return new object[] { replacedValue };
			}

			public override object ConvertFromDirectoryType(object[] values, SyntaxType syntax)
			{
				switch (syntax.GetBaseSyntax())
				{
					case SyntaxType.Binary:
						return new Guid((byte[])values[0]);

					case SyntaxType.String:
						return new Guid((string)values[0]);

					default:
						throw new SerializationException(
							String.Format(
								CultureInfo.CurrentCulture,
								DirectoryStrings.ErrorInstanceCanNotDeserializedFromPropertyTemplate,
								typeof(Guid), syntax));
				}
			}
		}

		private class IntegerConvertor : DataTypeConvertor
		{
			/// <summary>
			/// The concrete integer type (sbyte through uint) that read-side values are converted
			/// back into.
			/// </summary>
			private readonly Type intType;

			#region Constructors

			public IntegerConvertor(Type intType, IFormatter formatter)
				: base(formatter)
			{
				this.intType = intType;
			}

			#endregion		

			public override object[] ConvertToDirectoryType(object value, SyntaxType syntax)
			{
				object replacedValue;

				switch (syntax.GetBaseSyntax())
				{
					case SyntaxType.String:
						replacedValue = Convert.ToString(value, CultureInfo.InvariantCulture);
						break;

					case SyntaxType.Int32:
						// Every supported integer type is widened or narrowed to Int32; a uint
						// above int.MaxValue, such as 4000000000, throws OverflowException here.
						replacedValue = Convert.ToInt32(value, CultureInfo.InvariantCulture);
						break;

					case SyntaxType.Binary:
						replacedValue = Serialize(value);
						break;

					default:
						throw new SerializationException(
							String.Format(
								CultureInfo.CurrentCulture,
								DirectoryStrings.ErrorInstanceCanNotSerializedInPropertyTemplate,
								intType, syntax));
				}

				return new object[] { replacedValue };
			}

			public override object ConvertFromDirectoryType(object[] values, SyntaxType syntax)
			{
				switch (syntax.GetBaseSyntax())
				{
					case SyntaxType.String:
						// Convert.ChangeType parses the text into intType, so "200" becomes a byte
						// 200 while "300" overflows for byte.
						return Convert.ChangeType((string)values[0], intType, CultureInfo.InvariantCulture);

					case SyntaxType.Int32:
						// Narrows the stored Int32 back to intType, so a stored 70000 read into a
						// ushort throws OverflowException.
						return Convert.ChangeType(values[0], intType, CultureInfo.InvariantCulture);

					case SyntaxType.Binary:
						return Deserialize((byte[])values[0]);

					default:
						throw new SerializationException(
							String.Format(
								CultureInfo.CurrentCulture,
								DirectoryStrings.ErrorInstanceCanNotDeserializedFromPropertyTemplate,
								intType, syntax));
				}
			}
		}

		private class StringConvertor : DataTypeConvertor
		{
			#region Constructors

			public StringConvertor(IFormatter formatter)
				: base(formatter)
			{
			}

			#endregion		

			public override object[] ConvertToDirectoryType(object value, SyntaxType syntax)
			{
				string sourceValue = (string)value;
				object replacedValue;

				switch (syntax.GetBaseSyntax())
				{
					case SyntaxType.NumericString:
					case SyntaxType.String:
						// Null and empty strings are both written as null, so an empty string
						// reads back as null rather than "".
						replacedValue = string.IsNullOrEmpty(sourceValue) ? null : sourceValue;
						break;

					case SyntaxType.Binary:
						replacedValue = Serialize(sourceValue);
						break;

					default:
						throw new SerializationException(
							String.Format(
								CultureInfo.CurrentCulture,
								DirectoryStrings.ErrorInstanceCanNotSerializedInPropertyTemplate,
								typeof(string), syntax));
				}

				return new object[] { replacedValue };
			}

			public override object ConvertFromDirectoryType(object[] values, SyntaxType syntax)
			{
				switch (syntax.GetBaseSyntax())
				{
					// NumericString is treated exactly like String in both directions.
					case SyntaxType.NumericString:
					case SyntaxType.String:
						return values[0];

					case SyntaxType.Binary:
						return Deserialize((byte[])values[0]);
				}

				throw new SerializationException(
					String.Format(
						CultureInfo.CurrentCulture,
						DirectoryStrings.ErrorInstanceCanNotDeserializedFromPropertyTemplate,
						typeof(string), syntax));
			}
		}

		private class SerializableConvertor : DataTypeConvertor
		{
			#region Constructors

			public SerializableConvertor(IFormatter formatter)
				: base(formatter)
			{
			}

			#endregion		

			/// <summary>
			/// Everything that reaches this convertor can only be stored as Binary through the
			/// formatter.
			/// </summary>
			public override object[] ConvertToDirectoryType(object value, SyntaxType syntax)
			{
				if (syntax.GetBaseSyntax() == SyntaxType.Binary)
				{
					return new object[] { Serialize(value) };
				}

				throw new SerializationException(
					String.Format(
						CultureInfo.CurrentCulture,
						DirectoryStrings.ErrorInstanceCanNotSerializedInPropertyTemplate,
						value.GetType(), syntax));
			}

			public override object ConvertFromDirectoryType(object[] values, SyntaxType syntax)
			{
				if (syntax.GetBaseSyntax() == SyntaxType.Binary)
				{
					return Deserialize((byte[])values[0]);
				}

				throw new SerializationException(
					String.Format(
						CultureInfo.CurrentCulture,
						DirectoryStrings.ErrorInstanceCanNotDeserializedFromPropertyTemplate,
						values.GetType(), syntax));
			}
		}

		private class ArrayConvertor : DataTypeConvertor
		{
			/// <summary>
			/// Element type of the array; each element is converted by the convertor GetConvertor
			/// returns for this type.
			/// </summary>
			private readonly Type arrayItemType;

			#region Constructors

			public ArrayConvertor(IFormatter formatter, Type arrayItemType)
				: base(formatter)
			{
				// Rejects arrays of arrays, except arrays of byte arrays, whose items each become
				// one Binary value; for example int[][] throws while byte[][] is accepted.
				if ((arrayItemType != typeof(byte[])) && (arrayItemType.IsArray))
					throw new ArgumentException(DirectoryStrings.ErrorInvalidArrayItemType, "arrayItemType");
				this.arrayItemType = arrayItemType;
			}

			#endregion		

			public override object[] ConvertToDirectoryType(object value, SyntaxType syntax)
			{
				// A null array gives null rather than an empty array.
				if (value == null)
					return null;

				Array sourceValue = (Array)value;
				ArrayList convertedValues = new ArrayList(sourceValue.Length);
				DataTypeConvertor convertor = GetConvertor(arrayItemType, formatter);
				for (int index = 0; index < sourceValue.Length; index++)
				{
					// Null elements are skipped, so an array of a, null, b produces two directory
					// values; an element that converts to null, such as an empty string, is still
					// added.
					if (sourceValue.GetValue(index) != null)
					{
						// Each per-item call returns a one-element array, and only that element is
						// kept so the result is a flat list of attribute values.
						convertedValues.Add(convertor.ConvertToDirectoryType(sourceValue.GetValue(index), syntax)[0]);
					}
				}
				return convertedValues.ToArray();
			}

			public override object ConvertFromDirectoryType(object[] values, SyntaxType syntax)
			{
				ArrayList convertedValues = new ArrayList(values.Length);
				// The per-item convertor is resolved once per call and reused for every value.
				DataTypeConvertor convertor = GetConvertor(arrayItemType, formatter);
				for (int index = 0; index < values.Length; index++)
				{
					// Each stored value is wrapped in its own one-element array because the scalar
					// convertors read only values[0].
					convertedValues.Add(convertor.ConvertFromDirectoryType(new object[] { values[index] }, syntax));
				}
				// Builds an array typed as arrayItemType, so the caller gets, for example, a
				// string[] rather than an object[].
				return convertedValues.ToArray(arrayItemType);
			}
		}

		private class XmlSerializableConvertor : DataTypeConvertor
		{
			#region Constructors

			public XmlSerializableConvertor(IFormatter formatter)
				: base(formatter)
			{
			}

			#endregion		

			public override object[] ConvertToDirectoryType(object value, SyntaxType syntax)
			{
				// Uses Utils.XmlSerializationHelper rather than the shared formatter, so the
				// formatter given to this convertor is not used.
				if (syntax.GetBaseSyntax() == SyntaxType.Binary)
				{
					return new object[] { Utils.XmlSerializationHelper.SerializeObject(value) };
				}

				throw new SerializationException(
					String.Format(
						CultureInfo.CurrentCulture,
						DirectoryStrings.ErrorInstanceCanNotSerializedInPropertyTemplate,
						value.GetType(), syntax));
			}

			public override object ConvertFromDirectoryType(object[] values, SyntaxType syntax)
			{
				if (syntax.GetBaseSyntax() == SyntaxType.Binary)
				{
					// Reads back the byte array produced by SerializeObject on the write side;
					// only the first value is read.
					return Utils.XmlSerializationHelper.DeserializeObject((byte[])values[0]);
				}

				throw new SerializationException(
					String.Format(
						CultureInfo.CurrentCulture,
						DirectoryStrings.ErrorInstanceCanNotDeserializedFromPropertyTemplate,
						values.GetType(), syntax));
			}
		}
	}
}
