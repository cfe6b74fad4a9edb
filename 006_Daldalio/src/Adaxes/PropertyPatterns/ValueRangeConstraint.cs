using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PropertyPatterns
{
	/// <summary>
	/// Represents a <see cref="ValueRangeConstraint"/> object.
	/// </summary>
	/// <remarks>
	/// <para>The <c>AdmValueRangeConstraint</c> COM Class implements this interface.</para>
	/// <para>See Also: <seealso cref="IAdmValueRangeConstraint"/> interface</para>
	/// </remarks>
	[Guid("E434D3FA-220E-4714-8C9F-755CFD7EFE55")]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
	[XmlRoot("constraint", Namespace= XmlSerializationHelper.AdaxesCoreNamespace)]
	public class ValueRangeConstraint : 
		PropertyPatternConstraint, IAdmValueRangeConstraint
	{
        /// <summary>
        /// Validates single values while they are entered. In allow mode, an empty list forbids
        /// every value, and a type mismatch is an error.
        /// </summary>
        private class ValueInRangeValidator : AdmMarshalByRefObject, IValueValidator
        {
            public ValueInRangeValidator(object[] rangeValues, Syntax syntax)
            {
				this.rangeValues = rangeValues;
				this.syntax = syntax;
            }

            public bool Validate(object value, out DirectoryValueFormatErrorDto error)
            {
                ExceptionHelper.ThrowIfNull(value, elementValue);

                if (rangeValues == null)
                {
                    error = null;
                    return true;
                }

                if (rangeValues.Length == 0)
                {
                    error = new DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId.DirectoryValueForbidden);
                    return false;
                }

                if (rangeValues[0].GetType() != value.GetType())
                {
                    error = new DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId.DirectoryValueForbidden);
                    return false;
                }

                // The error carries the display strings of all allowed values so the caller can
                // show which entries are acceptable.
                if (!IsValueInRange(value, rangeValues, syntax.AdsType.EqualityComparer))
                {
					error = new DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId.DirectoryValueForbidden)
					{
						Data = Array.ConvertAll(rangeValues, rangeValue => syntax.ToDisplayString(rangeValue, LocalizationContext.Current))
					};
                    return false;
                }

                error = null;
                return true;
            }

            private readonly object[] rangeValues;
			private readonly Syntax syntax;
        }

        /// <summary>
        /// Deny-mode counterpart. Unlike the allow validator, an empty list or a value of another
        /// type passes, because it cannot match a denied value.
        /// </summary>
        private class ValueNotInRangeValidator : AdmMarshalByRefObject, IValueValidator
		{
            public ValueNotInRangeValidator(object[] rangeValues, Syntax syntax)
			{
				this.rangeValues = rangeValues;
				this.syntax = syntax;
			}

            public bool Validate(object value, out DirectoryValueFormatErrorDto error)
            {
                ExceptionHelper.ThrowIfNull(value, elementValue);

                // Both null and empty lists deny nothing here.
                if (rangeValues == null || rangeValues.Length == 0)
                {
                    error = null;
                    return true;
                }

                if (rangeValues[0].GetType() != value.GetType())
                {
                    error = null;
                    return true;
                }

                var comparer = syntax.AdsType.EqualityComparer;

                if (IsValueInRange(value, rangeValues, comparer))
                {
                    // Only the offending value is reported, not the whole denied list.
                    error = new DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId.SingleValueForbidden)
                    {
                        Data = syntax.ToDisplayString(value, LocalizationContext.Current)
                    };
                    return false;
                }

                error = null;
                return true;      
            }

            private readonly object[] rangeValues;
            private readonly Syntax syntax;
		}

		#region IAdmValueRangeConstraint implementation

		/// <summary>
		/// Must not be <c>null</c>. Must be single-dimensional, zero-lower-bound array 
		/// NOTE: DO NOT use VB arrays as a value to this property, since special internal structure is provided
		///		by VB resulting in XML serialization or DB storage failure. 
		/// </summary>
		/// <remarks>
		/// An array item may be of one of the following types: 
		/// 	<para><see cref="string"/></para>
		///		<para><see cref="int"/></para>
		///		<para><see cref="bool"/></para>
		///		<para><see cref="DateTime"/></para>
		///		<para><see cref="IADsLargeInteger"/></para>
		/// 	<para><see cref="Byte"/>[]</para>
		/// An array may have 0 items, in this case the value(s) of the corresponding
		/// property will be checked using <see cref="AreValuesDenied"/> property:
		/// <para>If it is <code>true</code> the value of the specified property must pass any check;</para>
		/// <para>otherwise the check of the specified property fails.</para>
		/// </remarks>
		public object Values
		{
			get { return this.GetValuesSafe(); }
            set
            {
                EnsureInitialized();

                // Null is accepted and clears the rule, which Check then treats as "everything
                // passes".
                if (value == null)
                {
                    values = null;
                    return;
                }

                // Only object[] is accepted. Arrays of other element types, such as string[], are
                // rejected here even if their items would be valid.
                object[] valuesArray = value as object[];
                if (valuesArray == null)
                {
                    throw new DirectoryComException(
                        ExceptionHelper.FormatMessage(PropertyPatternsStrings.ErrorParameterMustBeArrayOrNullTemplate, elementValue),
                        E_ADS_BAD_PARAMETER);
                }

                // Validation runs before assignment, so a rejected array leaves the previous list
                // in place.
                ValidateValues(valuesArray);
                values = valuesArray;
            }
		}

		/// <summary>
		/// Indicates whether the specified values are denied (if value is <code>true</code>)
		/// or allowed (if value is <code>false</code>)
		/// </summary>
		public bool AreValuesDenied
		{
			get
			{
				EnsureInitialized();
				return this.areValuesDenied;
			}
			set
			{
				EnsureInitialized();
				this.areValuesDenied = value;
			}
		}

		#endregion

		#region IAdmPropertyPatternConstraint implementation

		/// <summary>
		/// Returns the type of constraint.
		/// </summary>
		/// <remarks>
		/// Will always be set to ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_CONSTRAINTTYPE_VALUERANGE.
		/// </remarks>
		public override ADM_PROPERTYCONSTRAINTTYPE_ENUM Type
		{
			get
			{
				EnsureInitialized();
				return ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE;
			}
		}

		/// <summary>
		/// Returns the category of constraint.
		/// </summary>
		/// <remarks>
		/// Will always be set to ADM_PROPERTYCONSTRAINTCATEGORY_ENUM.ADM_CONSTRAINTCATEGORY_FLAT.
		/// </remarks>
        public override ADM_PROPERTYCONSTRAINTCATEGORY_ENUM Category
		{
			get
			{
				EnsureInitialized();
                return ADM_PROPERTYCONSTRAINTCATEGORY_ENUM.ADM_PROPERTYCONSTRAINTCATEGORY_VALUEFORMAT;
			}
		}

		/// <summary>
		/// Returns the qualified XSD type name of the constraint.
		/// </summary>
		protected override XmlQualifiedName XsdType
		{
			get { return new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesCoreNamespace); }
		}

		/// <summary>
		/// Checks the value of a property specified by the propertyEntry argument.
		/// </summary>
		/// <param name="propertyEntry">
		/// 	The <see cref="IADsPropertyEntry"/> object to check;
		/// 	i.e. check of this object's value(s) is enforced by the constraint.
		/// </param>
		/// <param name="targetObjectArg"> The target object providing execution context for the constraint.</param>
		/// <param name="errorMessageArg">
		/// 	A localized error message describing the check result.
		/// 	This argument is returned in all successful and unsuccessful cases,
		/// 	so, it must be checked before usage.
		/// </param>
		/// <remarks>
		/// At first the constraint checks whether the property entry clears or deletes values.
		/// If so, <code>true</code> is returned.
		/// If the array of values specified through <see cref="Values"/> is empty, then
		/// check result depends on <see cref="AreValuesDenied"/> property value:
		/// if <see cref="AreValuesDenied"/> is <code>true</code>, the check passes,
		/// otherwise it fails.
		/// Otherwise constraint checks whether the values type is correctly matched property type,
		/// and then for each property value check whether the value is in range (that is 1) is included to 
		/// the specified value array, if constraint is specified to allow value (that is, when <see cref="AreValuesDenied"/>
		/// is <code>false</code>), or  (2) is not included to the specified value array, if constraint
		/// is specified to deny checked value (that is, when <see cref="AreValuesDenied"/> is <code>true</code>).
		/// Values are compared using <see cref="IsValueInRange"/> method.
		/// </remarks>
        public override bool Check(IADsPropertyEntry propertyEntry, IAdmTop targetObjectArg, out string errorMessageArg)
		{
			if (propertyEntry == null) 
				throw new ArgumentNullException("propertyEntry");

			if (targetObjectArg == null) 
				throw new ArgumentNullException("targetObjectArg");

            // Clearing, deleting or an unknown operation leaves no new values to test, so these
            // always pass whatever the list holds.
            if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ||
                propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE ||
                propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE)
            {
                errorMessageArg = null;
                return true;
            }

			// A null list means no rule is configured, so every value passes in both allow and
			// deny mode.
			object[] rangeValues = GetValuesSafe();
            if (rangeValues == null)
            {
                errorMessageArg = null;
                return true;
            }

            // An empty list means "nothing allowed" in allow mode and "nothing denied" in deny
            // mode, matching the remarks on Values.
            if (rangeValues.Length == 0)
            {
                if (AreValuesDenied)
                {
                    errorMessageArg = null;
                    return true;
                }
                else
                {
                    errorMessageArg = GetErrorMessage(propertyEntry.Name, targetObjectArg);
                    return false;
                }
            }

            // An unresolved property syntax gives no comparer to use, so the check fails rather
            // than pass values it cannot compare.
            ADSTYPEENUM syntaxType = PropertyPatternConstraint.GetPropertySyntax(propertyEntry.Name).AdsType.Type;
			if (syntaxType == ADSTYPEENUM.ADSTYPE_UNKNOWN)
			{
				errorMessageArg = GetErrorMessage(propertyEntry.Name, targetObjectArg);
				return false;
			}

			// This first pass compares CLR types against the first list item only; ValidateValues
			// ensures every list item shares one ADS type.
			object[] valuesToCheck = ExtractValues(propertyEntry);
			foreach (object value in valuesToCheck)
			{
				if (value == null)
				{
					errorMessageArg = GetErrorMessage(propertyEntry.Name, targetObjectArg);
					return false;
				}

				// A single value of a different type settles the result for the whole entry: it
				// passes in deny mode (it cannot equal a listed value) and fails in allow mode.
				if (rangeValues[0].GetType() != value.GetType())
				{
					if (AreValuesDenied)
					{
						errorMessageArg = null;
						return true;
					}

					errorMessageArg = GetErrorMessage(propertyEntry.Name, targetObjectArg);
					return false;
				}
			}

			// The comparer comes from the property's syntax, not from the list items, so equality
			// follows the directory's rules for that syntax.
			var comparer = AdsType.GetAdsType(syntaxType).EqualityComparer;

			foreach (object valueToCheck in valuesToCheck)
			{
				if (valueToCheck == null)
				{
					errorMessageArg = GetErrorMessage(propertyEntry.Name, targetObjectArg);
					return false;
				}

                // In deny mode, one listed value fails the entry. In allow mode, every value must
                // be listed. For example, with list {1, 2} and values {1, 3}, allow mode fails on
                // 3 and deny mode fails on 1.
                if (IsValueInRange(valueToCheck, rangeValues, comparer))
                {
                    if (AreValuesDenied)
                    {
                        errorMessageArg = GetErrorMessage(propertyEntry.Name, targetObjectArg);
                        return false;
                    }
                }
                else if (!AreValuesDenied)
                {
                    errorMessageArg = GetErrorMessage(propertyEntry.Name, targetObjectArg);
                    return false;
                }
            }

			errorMessageArg = null;
			return true;
		}

        #endregion

		#region PropertyPatternConstraint implementation

		/// <summary>
		/// Creates property value validator for specified property.
		/// </summary>
		public override IValueValidator GetValidator(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			var syntax = GetPropertySyntax(propertyName);
			var rangeValues = GetValuesSafe();
			// The validator captures the list and mode as they are now. Later changes to Values or
			// AreValuesDenied do not reach a validator already handed out.
			return AreValuesDenied
				? (IValueValidator)new ValueNotInRangeValidator(rangeValues, syntax)
				: new ValueInRangeValidator(rangeValues, syntax);
		}

		/// <summary>
		/// Deserializes an object of this type from an XML stream.
		/// </summary>
		/// <param name="reader">An XML reader.</param>
		public override void ReadXml(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			// The attribute is read before the element body is consumed, while the reader is still
			// on the constraint element.
			areValuesDenied = XmlSerializationHelper.ReadBoolAttribute(reader, attrAreValuesDenied, null, true);
			// A self-closing constraint element means no values element was written, which is how
			// WriteXml stores a null list.
			if (reader.IsEmptyElement)
			{
				values = null;
				return;
			}

			reader.Read();
			if ((reader.LocalName == elementValues) && (reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNamespace)
				&& (reader.NodeType == XmlNodeType.Element))
			{
				// An empty values element maps to an empty array, not null. This keeps the
				// "nothing allowed / nothing denied" meaning across a save and load.
				if (reader.IsEmptyElement)
				{
					reader.Read();
					values = Array.Empty<object>();
					return;
				}

				// The adsType attribute must name a defined ADSTYPEENUM member. It selects the
				// deserializer for every value element that follows.
				int syntaxKindInt = XmlSerializationHelper.ReadIntAttribute(reader, attrAdsType, null, true);
				ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADSTYPEENUM), syntaxKindInt);
				AdsType type = AdsType.GetAdsType((ADSTYPEENUM)syntaxKindInt);
				reader.Read();

				var valuesArray = new List<object>();
				while ((reader.LocalName == elementValue) && (reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNamespace)
					&& (reader.NodeType == XmlNodeType.Element))
				{
					// read the next array item
					object value = DeserializeValue(reader.ReadElementString(), type);
					valuesArray.Add(value);
				}

				values = valuesArray.ToArray();
				// Steps past the values end element after the last item has been read.
				reader.Read();
			}
		}

		/// <summary>
		/// Serializes this object into an XML stream.
		/// </summary>
		/// <param name="writer">An XML writer.</param>
		public override void WriteXml(XmlWriter writer)
		{
			EnsureInitialized();
			if (writer == null)
				throw new ArgumentNullException("writer");

			base.WriteXml(writer);

			XmlSerializationHelper.WriteBoolAttribute(writer, attrAreValuesDenied, null, AreValuesDenied);
			// A null list writes no values element at all, so ReadXml restores it as null.
			if (this.values != null)
			{
				writer.WriteStartElement(elementValues, XmlSerializationHelper.AdaxesCoreNamespace);
				if (values.Length != 0)
				{
                    // One ADS type, taken from the first item, is written once and used to
                    // serialize every item. This relies on ValidateValues having enforced a single
                    // type.
                    AdsType type = AdsType.GetAdsType(values[0]);
                    XmlSerializationHelper.WriteIntAttribute(writer, attrAdsType, null, (int)type.Type);
                    foreach (object value in values)
                    {
                        var serializedValue = SerializeValue(value, type);
                        writer.WriteElementString(elementValue, XmlSerializationHelper.AdaxesCoreNamespace, serializedValue);
                    }
				}
				else
				{
					// An empty list is still written as a values element, with ADSTYPE_UNKNOWN in
					// place of a real type.
					XmlSerializationHelper.WriteIntAttribute(writer, attrAdsType, null, (int)ADSTYPEENUM.ADSTYPE_UNKNOWN);
				}

				writer.WriteEndElement();
			}
		}

		#endregion

		#region XmlSchemaProvider implementation

		/// <summary>
		/// Returns the schema for the object.
		/// </summary>
		/// <param name="schemas">A <see cref="XmlSchemaSet"/> containing the official XML schema for the object.</param>
		/// <remarks>
		/// Required by <c>XmlSchemaProviderAttribute</c> specified for <see cref="ValueRangeConstraint"/> class.
		/// </remarks>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
				throw new ArgumentNullException("schemas");

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesCoreNamespace);
		}

		#endregion

		#region PropertyPatternConstraint overloads

        protected override string BuildDescription(bool forXml)
		{
            // Without values there is nothing to describe, so the description is empty.
            object[] values = GetValuesSafe();
            if (values == null || values.Length == 0)
            {
                return string.Empty;
            }

			string propertyName;

			// The property name only guides value formatting. If the parent chain raises a
			// COMException, values are formatted without a name.
			try
			{
				propertyName = ParentCollection.ParentItem.PropertyName;
			}
			catch (COMException)
			{
				propertyName = null;
			}

			var syntaxDetector = new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema);

			// A one-value list uses its own template because it has no list separator.
			if (values.Length == 1)
			{
				var template = AreValuesDenied
							   ? PropertyPatternsStrings.ValueRangeConstraintDescriptionOneDenyTemplate
							   : PropertyPatternsStrings.ValueRangeConstrainDescriptionOneAllowTemplate;

				string value = PropertyValueFormatter.ConvertValueToString(propertyName, values[0], syntaxDetector);

				return String.Format(CultureInfo.CurrentCulture,
									 template,
									 FormattedMessageUtils.EnclosePropertyValue(value, forXml));
			}
			else
			{
				var template = AreValuesDenied
							   ? PropertyPatternsStrings.ValueRangeConstraintDescriptionManyDenyTemplate
							   : PropertyPatternsStrings.ValueRangeConstraintDescriptionManyAllowTemplate;

				// One encoder is shared by all values when the output is XML and is closed after
				// the final string is built.
				XmlEncoder encoder = forXml ? new XmlEncoder() : null;

				var sb = new StringBuilder();
				// Every value but the last is joined with ", ", and the last one goes into its own
				// template slot. For example, with values a, b and c the template receives "a, b"
				// and "c".
				for (var i = 0; i < values.Length - 1; i++)
				{
					string value = PropertyValueFormatter.ConvertValueToString(propertyName, values[i], syntaxDetector);

					sb.Append(FormattedMessageUtils.EnclosePropertyValue(value, forXml, encoder));

					if (i < values.Length - 2)
					{
						sb.Append(", ");
					}
				}

				string lastValue = PropertyValueFormatter.ConvertValueToString(propertyName, values[values.Length - 1], syntaxDetector);

				string result = String.Format(CultureInfo.CurrentCulture,
											  template,
											  sb,
											  FormattedMessageUtils.EnclosePropertyValue(lastValue, forXml, encoder));

				if (encoder != null)
				{
					encoder.Close();
				}

				return result;
			}
		}

		#endregion

		#region private methods

		private static bool IsValueInRange(object valueToCheck, object[] values, IEqualityComparer comparer)
		{
            foreach (object value in values)
            {
                try
                {
                    // Each list item is tried in turn. An ArgumentException from the comparer
                    // counts as "not equal to this item" instead of aborting the whole check.
                    if (comparer.Equals(value, valueToCheck))
                    {
                        return true;
                    }
                }
                catch (ArgumentException)
                {
                    // A comparer may reject an argument it cannot handle;
                    // in this case we just move to the next value and try to use it for comparison.
                }
            }

            return false;
		}

		/// <summary>
		/// Returns a new array on every call, so callers cannot change the stored list through it.
		/// Null and empty are kept distinct because they mean different rules.
		/// </summary>
		private object[] GetValuesSafe()
		{
			EnsureInitialized();

			if (values == null)
			{
				return null;
			}

			if (values.Length == 0)
			{
                return Array.Empty<object>();
			}

			object[] retVal = new object[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
                object valueObject = values[i];
                byte[] arrayValue = valueObject as byte[];
                // For this one property, SID byte arrays are returned as distinguished names via
                // ConvertSidToDN. Every other value is passed through unchanged.
                if (arrayValue != null)
                {
                    string propertyName = ParentCollection.ParentItem.PropertyName;
                    if (StringComparer.OrdinalIgnoreCase.Equals("adm-UserOrGroupThatCanJoinComputerToDomain", propertyName))
                    {
                        valueObject = AdsiHelper.ConvertSidToDN(arrayValue);
                    }
                }

                retVal[i] = valueObject;
            }

			return retVal;
		}

        /// <summary>
        /// Rules for a non-empty list: no null items, all items of one ADS type, and that type one
        /// of string, int, bool, DateTime, IADsLargeInteger or byte[]. An empty list is always
        /// valid.
        /// </summary>
        private static void ValidateValues(object[] values)
        {
            if (values.Length == 0)
            {
                return;
            }

            // The first item fixes the ADS type that every other item must match.
            AdsType adsType = AdsType.GetAdsType(values[0]);
            foreach (object value in values)
            {
                if (value == null)
                {
                    throw new DirectoryComException(PropertyPatternsStrings.ErrorArrayElementMustNotBeNull, E_ADS_BAD_PARAMETER);
                }

                if (adsType.Type != AdsType.GetAdsType(value).Type)
                {
                    throw new DirectoryComException(PropertyPatternsStrings.ErrorAllValuesMustBeSameType, E_ADS_BAD_PARAMETER);
                }
            }

            Type clrType = values[0].GetType();
            if (clrType != typeof(string)
                && clrType != typeof(int)
                && clrType != typeof(bool)
                && clrType != typeof(DateTime)
                && !(values[0] is IADsLargeInteger)
                && clrType != typeof(byte[]))
            {
                throw new DirectoryComException(PropertyPatternsStrings.ErrorArrayItemsTypeInvalid, E_ADS_BAD_PARAMETER);
            }
        }

        /// <summary>
        /// A DateTime of unspecified kind is written as UTC. DeserializeValue applies the same rule
        /// when reading, so stored dates keep a consistent kind on both sides.
        /// </summary>
        private static string SerializeValue(object value, AdsType adsType)
        {
			if (value is DateTime)
			{
				DateTime dateTimeValue = (DateTime) value;
				if (dateTimeValue.Kind == DateTimeKind.Unspecified)
				{
					value = DateTime.SpecifyKind(dateTimeValue, DateTimeKind.Utc);
				}
			}

			return adsType.Serialize(value);
		}

		private static object DeserializeValue(string str, AdsType adsType)
		{
			object value = adsType.Deserialize(str);
			if (value is DateTime)
			{
				DateTime dateTimeValue = (DateTime)value;
				if (dateTimeValue.Kind == DateTimeKind.Unspecified)
				{
					value = DateTime.SpecifyKind(dateTimeValue, DateTimeKind.Utc);
				}
			}

			return value;
		}

		#endregion

		#region private fields

		private bool areValuesDenied;
		private object[] values;

		#endregion

		#region private constants

		private const string xsdType = "ValueRangeConstraint";

		private const string attrAreValuesDenied = "areValuesDenied";
		private const string attrAdsType = "adsType";
		private const string elementValues = "values";
		private const string elementValue = "value";

		/// <summary>
		/// The error code passed with every invalid-parameter exception this class raises.
		/// </summary>
		private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);

		#endregion
	}
}
