/*
 * Defines a property-pattern constraint that bounds the length of a value, counting characters for
 * strings and bytes for byte arrays. A bound of zero leaves that side unbounded. MinLength and
 * MaxLength reject negative values. The pair is stored as two integer attributes in XML and
 * selects one of three description templates. GetValidator copies both bounds into a private
 * validator, so later changes to the constraint do not reach validators already created.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PropertyPatterns
{
	/// <exclude />
	[Guid("C46808E8-9ABB-46cb-A155-EDDBDC49520A")]
	[ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
	[XmlRoot(ElementName = "constraint", Namespace = XmlSerializationHelper.AdaxesNamespace)]
	public class ValueLengthConstraint: PropertyPatternConstraint, IAdmValueLengthConstraint
	{
		/// <exclude/>
		public int MaxLength
		{
			get
			{
				EnsureInitialized();
				return maxLength;
			}
			set
			{
				EnsureInitialized();
				// Only the sign is checked; nothing here requires MinLength to be at most
				// MaxLength, and zero removes the upper bound.
				if (value < 0)
				{
					throw new Adsi.ComExceptionBuilder(
						unchecked((int)0x80004008), null).CreateException();
				}
				maxLength = value;
			}
		}

		/// <exclude/>
		public int MinLength
		{
			get
			{
				EnsureInitialized();
				return minLength;
			}
			set
			{
				EnsureInitialized();
				if (value < 0)
				{
					throw new Adsi.ComExceptionBuilder(
						unchecked((int)0x80004008), null).CreateException();
				}
				minLength = value;
			}
		}

		/// <exclude/>
		public override ADM_PROPERTYCONSTRAINTTYPE_ENUM Type
		{
			get
			{
				EnsureInitialized();
				return ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH;
			}
		}

		/// <exclude/>
		public override ADM_PROPERTYCONSTRAINTCATEGORY_ENUM Category
		{
			get
			{
				EnsureInitialized();
				return ADM_PROPERTYCONSTRAINTCATEGORY_ENUM.ADM_PROPERTYCONSTRAINTCATEGORY_VALUELENGTH;
			}
		}
		/// <exclude/>
		protected override XmlQualifiedName XsdType
		{
			get { return new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace); }
		}

		/// <exclude />
		public override IValueValidator GetValidator(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			return new ValueLengthValidator(MinLength, MaxLength);
		}

		///<exclude />
		public override void ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			// Fields are assigned directly, so the non-negative check in the setters does not run
			// on values read from XML.
			minLength = XmlSerializationHelper.ReadIntAttribute(reader, attrMinLength, null, true);
			maxLength = XmlSerializationHelper.ReadIntAttribute(reader, attrMaxLength, null, true);
		}

		/// <exclude />
		public override void WriteXml(XmlWriter writer)
		{
			EnsureInitialized();
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			base.WriteXml(writer);
			// Both bounds are written every time, zeros included, because zero carries meaning as
			// "no bound".
			XmlSerializationHelper.WriteIntAttribute(writer, attrMinLength, null, MinLength);
			XmlSerializationHelper.WriteIntAttribute(writer, attrMaxLength, null, MaxLength);
		}

		/// <exclude />
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
			{
				throw new ArgumentNullException("schemas");
			}
			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace);
		}

		/// <exclude />
		protected override string BuildDescription(bool forXml)
		{
			// Zero in both bounds means the constraint imposes nothing, so there is no
			// description. Otherwise the zero side picks the template: min 3, max 0 uses the
			// GreaterThen template with 3; min 0, max 10 uses the LessThen template with 10; two
			// nonzero bounds use the combined template. string.Format here uses the current
			// culture.
			if (MinLength == 0 && MaxLength == 0)
			{
				return string.Empty;
			}

			if (MinLength == 0)
			{
				return string.Format(
					PropertyPatternsStrings.ValueLengthConstraintDescriptionLessThenTemplate,
					MaxLength);
			}

			if (MaxLength == 0)
			{
				return string.Format(
					PropertyPatternsStrings.ValueLengthConstraintDescriptionGreaterThenTemplate,
					MinLength);
			}

			return string.Format(
				PropertyPatternsStrings.ValueLengthConstraintDescriptionGreaterLessThenTemplate,
				MinLength,
				MaxLength);
		}

		private class ValueLengthValidator : AdmMarshalByRefObject, IValueValidator
		{
			private readonly int minLength;
			private readonly int maxLength;

			public ValueLengthValidator(int minLength, int maxLength)
			{
				this.minLength = minLength;
				this.maxLength = maxLength;
			}

			public bool Validate(object value, out DirectoryValueFormatErrorDto error)
			{
				ExceptionHelper.ThrowIfNull(value, "value");

				// determine if we are dealing with a string
				string valueAsString = value as string;
				if (valueAsString != null)
				{
					// String length counts UTF-16 code units, so a character outside the Basic
					// Multilingual Plane counts as two.
					return ValidateLength(
						valueAsString.Length,
						DirectoryValueFormatErrorId.TooShort,
						DirectoryValueFormatErrorId.TooLong,
						out error);
				}

				// determine if we are dealing with binary data
				byte[] valueAsOctetString = value as byte[];
				if (valueAsOctetString != null)
				{
					// Byte arrays are measured in bytes and report their own data-specific error
					// ids.
					return ValidateLength(
						valueAsOctetString.Length,
						DirectoryValueFormatErrorId.DataTooShort,
						DirectoryValueFormatErrorId.DataTooLong,
						out error);
				}

				// we pass unknown types
				error = null;
				return true;
			}

			private bool ValidateLength(
				int valueLength,
				DirectoryValueFormatErrorId minErrorId,
				DirectoryValueFormatErrorId maxErrorId,
				out DirectoryValueFormatErrorDto error)
			{
				// Both bounds are inclusive and zero turns a side off. With min 3 and max 5,
				// lengths 3 to 5 pass, length 2 fails as too short with Data 3, and length 6 fails
				// as too long with Data 5. The minimum is tested first.
				if (minLength != 0 && valueLength < minLength)
				{
					error = new DirectoryValueFormatErrorDto(minErrorId);
					error.Data = minLength;
					return false;
				}
				if (maxLength != 0 && valueLength > maxLength)
				{
					error = new DirectoryValueFormatErrorDto(maxErrorId);
					error.Data = maxLength;
					return false;
				}
				error = null;
				return true;
			}
		}

		private const string xsdType = "ValueLengthConstraint";

		private const string attrMinLength = "minLength";
		private const string attrMaxLength = "maxLength";

		private int minLength;
		private int maxLength;
	}
}
