/*
 * Defines a property-pattern constraint that requires a directory value to match a regular
 * expression, optionally with an administrator-supplied error text. The pattern is held as a
 * compiled Regex and read back as its source string. It can be set through the RegularExpression
 * property or read from XML. WriteXml and ReadXml use the same child elements in the same order,
 * custom message first. GetValidator gives a private validator the current Regex and message, and
 * that validator does the match on each value; GetErrorMessage and BuildDescription turn the same
 * state into user-facing text.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PropertyPatterns
{
	/// <exclude />
	[Guid("75110BF4-CEA0-4bbf-BB6D-A23157B19CE2")]
	[ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
	[XmlRoot(ElementName = "constraint", Namespace = XmlSerializationHelper.AdaxesNamespace)]
	public class RegexpConstraint: PropertyPatternConstraint, IAdmRegexpConstraint
	{
		/// <exclude/>
		public string CustomErrorMessage
		{
			get
			{
				EnsureInitialized();
				return customErrorMessage;
			}
			set
			{
				EnsureInitialized();
				customErrorMessage = value;
			}
		}

		/// <exclude/>
		public string RegularExpression
		{
			// Returns the pattern text the Regex was built from, or null when no pattern is set;
			// WriteXml and BuildDescription both output the pattern through this getter.
			get
			{
				return
					regularExpression == null ?
					null :
					regularExpression.ToString();
			}
			set
			{
				// Null clears the pattern, and validators created afterwards accept every value.
				if (value == null)
				{
					regularExpression = null;
				}
				else
				{
					Regex regex;
					// Regex construction throws ArgumentException for a malformed pattern such as
					// "a(". It is rethrown as a DirectoryComException with a localized message and
					// an HRESULT for COM callers. The previous pattern stays in place because the
					// field is assigned only after parsing succeeds.
					try
					{
						regex = CreateRegExpFromString(value);
					}
					catch (ArgumentException)
					{
						throw new DirectoryComException(
							PropertyPatternsStrings.ErrorRegexpPatternInvalid,
							unchecked((int)0x80004008));
					}

					regularExpression = regex;
				}
			}
		}

		/// <exclude/>
		public override ADM_PROPERTYCONSTRAINTTYPE_ENUM Type
		{
			get
			{
				EnsureInitialized();
				return ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_REGEXP;
			}
		}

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
			// The validator keeps the Regex and message as they are now, so assigning a new
			// pattern or message to this constraint later does not change a validator already
			// handed out.
			return new RegexpValueValidator(regularExpression, customErrorMessage);
		}

		/// <exclude />
		protected override string GetErrorMessage(string propertyName, IADs targetObj)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));
			if (targetObj == null)
			{
				throw new ArgumentNullException(nameof(targetObj));
			}

			// Without a custom message the base class wording is used. Otherwise the text names
			// the property by its display name, looked up for the target object's class, and
			// includes the custom message.
			if (string.IsNullOrEmpty(CustomErrorMessage))
			{
				return base.GetErrorMessage(propertyName, targetObj);
			}

			string propertyDisplayName = PropertyNameHelper.GetDisplayName(
				propertyName,
				AdsiHelper.GetObjectClassName(targetObj),
				ServiceContext.Instance,
				null);

			return FormattedMessageUtils.EnsureAccuracy(
				string.Format(
					CultureInfo.CurrentCulture,
					PropertyPatternsStrings.RegularExpressionDoesNotMatchTemplate,
					FormattedMessageUtils.EnclosePropertyName(propertyDisplayName, false),
					CustomErrorMessage));
		}

		/// <exclude />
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

			reader.Read();
			reader.MoveToContent();

			// Child elements are recognised only in the order WriteXml writes them: custom
			// message, then pattern. If the pattern element came first it would still be read, but
			// a custom message element after it would be left unread.
			if (reader.LocalName == elementCustomErrorMessage
				&& reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace
				&& reader.NodeType == XmlNodeType.Element)
			{
				customErrorMessage = reader.ReadElementString();
				reader.MoveToContent();
			}

			if (reader.LocalName == elementRegexp
				&& reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace
				&& reader.NodeType == XmlNodeType.Element)
			{
				// Unlike the RegularExpression setter, an invalid pattern here lets the
				// ArgumentException from Regex construction propagate unchanged.
				regularExpression = CreateRegExpFromString(reader.ReadElementString());
				reader.MoveToContent();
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

			// Null fields are omitted rather than written as empty elements, so reading the XML
			// back leaves those fields unassigned.
			if (customErrorMessage != null)
			{
				writer.WriteElementString(
					elementCustomErrorMessage,
					XmlSerializationHelper.AdaxesNamespace,
					customErrorMessage);
			}

			if (regularExpression != null)
			{
				writer.WriteElementString(
					elementRegexp,
					XmlSerializationHelper.AdaxesNamespace,
					RegularExpression);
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
			// With no pattern there is nothing to describe, so an empty string is returned instead
			// of a filled-in template.
			if (regularExpression == null)
			{
				return String.Empty;
			}
			string pattern = RegularExpression;
			return string.Format(
				CultureInfo.InvariantCulture,
				PropertyPatternsStrings.RegexpConstraintDescriptionMustMatchTemplate,
				FormattedMessageUtils.EncloseRegexp(pattern, forXml));
		}

		private static Regex CreateRegExpFromString(string str)
		{
			// RegexOptions.None gives case-sensitive matching, so pattern "abc" does not match
			// "ABC" unless the pattern itself uses an inline option such as (?i).
			return new Regex(str, RegexOptions.None);
		}

		private class RegexpValueValidator : AdmMarshalByRefObject, IValueValidator
		{
			private readonly Regex regularExpression;
			private readonly string customErrorMessage;

			public RegexpValueValidator(Regex regularExpression, string customErrorMessage)
			{
				this.regularExpression = regularExpression;
				this.customErrorMessage = customErrorMessage;
			}

			public bool Validate(object value, out DirectoryValueFormatErrorDto error)
			{
				ExceptionHelper.ThrowIfNull(value, "value");
				// A validator built while no pattern was set accepts every value.
				if (regularExpression == null)
				{
					error = null;
					return true;
				}

				string strValue = value as string;
				// IsMatch searches anywhere in the string, so pattern \d accepts "a1b"; the
				// anchors ^ and $ are needed to constrain the whole value. Any non-string value,
				// such as a byte array, fails.
				if (strValue == null || !regularExpression.IsMatch(strValue))
				{
					error = new DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId.RegexpPatternMismatch);
					error.Message = customErrorMessage;
					// The error carries the custom message, which may be null, and the pattern
					// text, so the caller can report what was expected.
					error.Data = regularExpression.ToString();
					return false;
				}
				error = null;
				return true;
			}
		}

		private const string xsdType = "RegexpConstraint";

		private const string elementCustomErrorMessage = "customErrorMessage";
		private const string elementRegexp = "regexp";

		private Regex regularExpression;
		private string customErrorMessage;
	}
}
