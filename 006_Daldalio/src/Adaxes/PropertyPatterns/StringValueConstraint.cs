/*
 * Defines a property-pattern constraint built from six optional text conditions: the value must or
 * must not start with, end with, or contain given strings. Each condition is a nullable field with
 * its own property, XML child element and description chunk. GetValidator picks ordinal or
 * case-insensitive ordinal comparison from the property's ADSI syntax. It returns a validator that
 * keeps a reference to this constraint and reads the conditions at every check. BuildDescription
 * joins the non-empty conditions into one sentence for display, or into a separator-delimited
 * fragment for XML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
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
	[Guid("9E953145-F329-478c-B732-BB1C520CDF80")]
	[ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
	[XmlRoot(ElementName = "constraint", Namespace = XmlSerializationHelper.AdaxesNamespace)]
	public class StringValueConstraint: PropertyPatternConstraint, IAdmStringValueConstraint
	{
		/// <exclude/>
		public string StartWith
		{
			get
			{
				EnsureInitialized();
				return startWith;
			}
			set
			{
				EnsureInitialized();
				startWith = value;
			}
		}

		/// <exclude/>
		public string NotStartWith
		{
			get
			{
				EnsureInitialized();
				return notStartWith;
			}
			set
			{
				EnsureInitialized();
				notStartWith = value;
			}
		}

		/// <exclude/>
		public string EndWith
		{
			get
			{
				EnsureInitialized();
				return endWith;
			}
			set
			{
				EnsureInitialized();
				endWith = value;
			}
		}

		/// <exclude/>
		public string NotEndWith
		{
			get
			{
				EnsureInitialized();
				return notEndWith;
			}
			set
			{
				EnsureInitialized();
				notEndWith = value;
			}
		}

		/// <exclude/>
		public string Contain
		{
			get
			{
				EnsureInitialized();
				return contain;
			}
			set
			{
				EnsureInitialized();
				contain = value;
			}
		}

		/// <exclude/>
		public string NotContain
		{
			get
			{
				EnsureInitialized();
				return notContain;
			}
			set
			{
				EnsureInitialized();
				notContain = value;
			}
		}

		/// <exclude/>
		public override ADM_PROPERTYCONSTRAINTTYPE_ENUM Type
		{
			get
			{
				EnsureInitialized();
				return ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_STRINGVALUE;
			}
		}

		/// <exclude/>
		public override ADM_PROPERTYCONSTRAINTCATEGORY_ENUM Category
		{
			get
			{
				EnsureInitialized();
				return ADM_PROPERTYCONSTRAINTCATEGORY_ENUM.ADM_PROPERTYCONSTRAINTCATEGORY_VALUEFORMAT;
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

			// The comparison depends on the attribute's syntax: case-exact, printable and numeric
			// strings compare ordinally, and every other syntax ignores case. With StartWith "ab",
			// the value "ABc" fails for a case-exact attribute but passes for a case-ignore one.
			ADSTYPEENUM propertyType = GetPropertySyntax(propertyName).AdsType.Type;
			StringComparison comparison;

			switch (propertyType)
			{
			case ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING:
			case ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING:
			case ADSTYPEENUM.ADSTYPE_NUMERIC_STRING:
				comparison = StringComparison.Ordinal;
				break;
			default:
				comparison = StringComparison.OrdinalIgnoreCase;
				break;
			}

			// The validator gets this instance, not a copy of the conditions, so later changes to
			// the properties affect validators already handed out; only the comparison mode is
			// fixed at this point.
			return new StringValueValidator(this, comparison);
		}

		///<exclude />
		public override void ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			if (reader.IsEmptyElement)
			{
				return;
			}

			// Steps from the constraint element to its first child node.
			reader.Read();
			// Elements are matched in the exact order WriteXml emits them, with one check per
			// name. An element that appears out of that order is left unread, and conditions whose
			// element is absent keep their current values.
			if (
				reader.LocalName == elementStartWith
				&& reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace
				&& reader.NodeType == XmlNodeType.Element)
			{
				startWith = reader.ReadElementString();
			}
			if (
				reader.LocalName == elementNotStartWith
				&& reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace
				&& reader.NodeType == XmlNodeType.Element)
			{
				notStartWith = reader.ReadElementString();
			}
			if (
				reader.LocalName == elementEndWith
				&& reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace
				&& reader.NodeType == XmlNodeType.Element)
			{
				endWith = reader.ReadElementString();
			}
			if (
				reader.LocalName == elementNotEndWith
				&& reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace
				&& reader.NodeType == XmlNodeType.Element)
			{
				notEndWith = reader.ReadElementString();
			}
			if (
				reader.LocalName == elementContain
				&& reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace
				&& reader.NodeType == XmlNodeType.Element)
			{
				contain = reader.ReadElementString();
			}
			if (
				reader.LocalName == elementNotContain
				&& reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace
				&& reader.NodeType == XmlNodeType.Element)
			{
				notContain = reader.ReadElementString();
			}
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

			// Only non-null conditions are written. An empty string becomes an empty element and
			// reads back as an empty string, so null and empty stay distinct across a round trip.
			if (startWith != null)
			{
				writer.WriteElementString(
					elementStartWith,
					XmlSerializationHelper.AdaxesNamespace,
					startWith);
			}
			if (notStartWith != null)
			{
				writer.WriteElementString(
					elementNotStartWith,
					XmlSerializationHelper.AdaxesNamespace,
					notStartWith);
			}
			if (endWith != null)
			{
				writer.WriteElementString(
					elementEndWith,
					XmlSerializationHelper.AdaxesNamespace,
					endWith);
			}
			if (notEndWith != null)
			{
				writer.WriteElementString(
					elementNotEndWith,
					XmlSerializationHelper.AdaxesNamespace,
					notEndWith);
			}
			if (contain != null)
			{
				writer.WriteElementString(
					elementContain,
					XmlSerializationHelper.AdaxesNamespace,
					contain);
			}
			if (notContain != null)
			{
				writer.WriteElementString(
					elementNotContain,
					XmlSerializationHelper.AdaxesNamespace,
					notContain);
			}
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
			// Null and empty conditions are skipped here. Chunks are ordered start, not-start,
			// contain, not-contain, end, not-end, which differs from the order the validator
			// checks them.
			List<string> chunks = new List<string>();
			// In XML mode one encoder is shared by all chunks and closed once after the last
			// chunk; in text mode it stays null.
			XmlEncoder encoder = (forXml ? new XmlEncoder() : null);
			if (!string.IsNullOrEmpty(StartWith))
			{
				chunks.Add(BuildDescriptionChunk(
					PropertyPatternsStrings.StringValueConstraintDescriptionMustStartTemplate,
					StartWith,
					forXml,
					encoder));
			}
			if (!string.IsNullOrEmpty(NotStartWith))
			{
				chunks.Add(BuildDescriptionChunk(
					PropertyPatternsStrings.StringValueConstraintDescriptionMustNotStartTemplate,
					NotStartWith,
					forXml,
					encoder));
			}
			if (!string.IsNullOrEmpty(Contain))
			{
				chunks.Add(BuildDescriptionChunk(
					PropertyPatternsStrings.StringValueConstraintDescriptionMustContainTemplate,
					Contain,
					forXml,
					encoder));
			}
			if (!string.IsNullOrEmpty(NotContain))
			{
				chunks.Add(BuildDescriptionChunk(
					PropertyPatternsStrings.StringValueConstraintDescriptionMustNotContainTemplate,
					NotContain,
					forXml,
					encoder));
			}
			if (!string.IsNullOrEmpty(EndWith))
			{
				chunks.Add(BuildDescriptionChunk(
					PropertyPatternsStrings.StringValueConstraintDescriptionMustEndTemplate,
					EndWith,
					forXml,
					encoder));
			}
			if (!string.IsNullOrEmpty(NotEndWith))
			{
				chunks.Add(BuildDescriptionChunk(
					PropertyPatternsStrings.StringValueConstraintDescriptionMustNotEndTemplate,
					NotEndWith,
					forXml,
					encoder));
			}

			encoder?.Close();

			// No chunks yields an empty description, and a single chunk is returned as is, without
			// any joining text.
			if (chunks.Count <= 0)
			{
				return string.Empty;
			}
			if (chunks.Count == 1)
			{
				return chunks[0];
			}
			// XML output puts a separator element between each pair of neighbouring chunks. Text
			// output joins all but the last chunk with commas and passes the last one to the "and"
			// template.
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < chunks.Count; i++)
			{
				builder.Append(chunks[i]);
				if (forXml)
				{
					if (i < (chunks.Count - 1))
					{
						builder.Append("<separator/>");
					}
				}
				else
				{
					// n is the index of the second-to-last chunk. With chunks A, B, C, n is 1: A
					// is followed by ", ", then B is appended and the loop stops, leaving "A, B"
					// for the template with C. With two chunks n is 0, so the builder holds only
					// A.
					int n = chunks.Count - 2;
					if (i < n)
					{
						builder.Append(", ");
					}
					if (i == n)
					{
						break;
					}
				}
			}
			if (forXml)
			{
				return builder.ToString();
			}
			return string.Format(
				CultureInfo.CurrentCulture,
				PropertyPatternsStrings.AndGlueTemplate, builder, chunks[chunks.Count - 1]);
		}

		private static string BuildDescriptionChunk(
			string template,
			string value,
			bool forXml,
			XmlEncoder xmlEncoder)
		{
			// Each chunk formats its template with the value as rendered by EnclosePropertyValue,
			// which receives the XML flag and the shared encoder.
			return string.Format(
				CultureInfo.CurrentCulture,
				template,
				FormattedMessageUtils.EnclosePropertyValue(value, forXml, xmlEncoder));
		}

		private class StringValueValidator : AdmMarshalByRefObject, IValueValidator
		{
			private readonly StringValueConstraint constraint;
			private readonly StringComparison comparison;

			public StringValueValidator(StringValueConstraint constraint, StringComparison comparison)
			{
				this.constraint = constraint;
				this.comparison = comparison;
			}

			public bool Validate(object value, out DirectoryValueFormatErrorDto error)
			{
				// Conditions are checked in the order start, not-start, end, not-end, contain,
				// not-contain. The first failure is returned with its error id, and the condition
				// string that failed goes in Data.
				ExceptionHelper.ThrowIfNull(value, "value");
				// A non-string value fails whichever condition is set first; if no condition is
				// set, any value, string or not, passes.
				string strValue = value as string;

				// A condition counts as set when it is non-null, so an empty string is still
				// applied. Every string starts with, ends with and contains the empty string.
				// Empty StartWith, EndWith and Contain therefore accept every string, and empty
				// NotStartWith, NotEndWith and NotContain reject every string.
				if (constraint.StartWith != null)
				{
					if (strValue == null || !strValue.StartsWith(constraint.StartWith, comparison))
					{
						error = new DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId.ValueStartMismatch);
						error.Data = constraint.StartWith;
						return false;
					}
				}

				if (constraint.NotStartWith != null)
				{
					if (strValue == null || strValue.StartsWith(constraint.NotStartWith, comparison))
					{
						error = new DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId.ValueStartMismatch2);
						error.Data = constraint.NotStartWith;
						return false;
					}
				}

				if (constraint.EndWith != null)
				{
					if (strValue == null || !strValue.EndsWith(constraint.EndWith, comparison))
					{
						error = new DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId.ValueEndMismatch);
						error.Data = constraint.EndWith;
						return false;
					}
				}

				if (constraint.NotEndWith != null)
				{
					if (strValue == null || strValue.EndsWith(constraint.NotEndWith, comparison))
					{
						error = new DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId.ValueEndMismatch2);
						error.Data = constraint.NotEndWith;
						return false;
					}
				}

				if (constraint.Contain != null)
				{
					// IndexOf returns -1 when the substring is absent; with OrdinalIgnoreCase,
					// Contain "adm" is found in "xADMy".
					if (strValue == null || strValue.IndexOf(constraint.Contain, comparison) == -1)
					{
						error = new DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId.ValueContainsMismatch);
						error.Data = constraint.Contain;
						return false;
					}
				}

				if (constraint.NotContain != null)
				{
					if (strValue == null || strValue.IndexOf(constraint.NotContain, comparison) != -1)
					{
						error = new DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId.ValueContainsMismatch2);
						error.Data = constraint.NotContain;
						return false;
					}
				}

				error = null;
				return true;
			}
		}

		private const string xsdType = "StringValueConstraint";

		private const string elementStartWith = "startWith";
		private const string elementNotStartWith = "notStartWith";
		private const string elementEndWith = "endWith";
		private const string elementNotEndWith = "notEndWith";
		private const string elementContain = "contain";
		private const string elementNotContain = "notContain";

		private string notContain;
		private string contain;
		private string notEndWith;
		private string endWith;
		private string notStartWith;
		private string startWith;
	}
}
