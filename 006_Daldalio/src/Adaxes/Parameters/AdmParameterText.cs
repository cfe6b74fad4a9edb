using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Parameters
{
	/// <summary>
	/// Describes the configuration of a text parameter.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class AdmParameterText : AdmParameterBase, IAdmParameterText2
	{
		#region Xml serialization constants
		private const string currentXmlVersion       = "1.0";
		private const string xmlAttributeValueType   = "valueType";
		private const string xmlAttributeNumeric     = "numeric";
		private const string xmlAttributeMinNumericValue= "minNumericValue";
		private const string xmlAttributeMaxNumericValue= "maxNumericValue";
		private const string xmlAttributeLimitText	 = "limitText";
		private const string xmlAttributeAllowEmptyValue = "allowEmptyValue";
		#endregion

		#region Fields
		private int minNumericValue = int.MinValue;
		private int maxNumericValue = int.MaxValue;
		/// <summary>
		/// Maximum value length
		/// </summary>
		private int limitText = 0;

		private bool allowEmptyValue = false;

		private ParameterTextValueType valueType = ParameterTextValueType.Text;
		#endregion

		#region IAdmParameterText Members

		/// <summary>
		/// Determines whether the parameter value should be numeric. Setting it to true overrides
		/// the value of <see cref="ValueType"/>.
		/// </summary>
		public bool Numeric
		{
			get { return valueType == ParameterTextValueType.Numeric; }
			set
			{
				// Setting true always forces Numeric. Setting false only resets to Regular when
				// the current type is Numeric, so any other value type is kept.
				if (value)
				{
					valueType = ParameterTextValueType.Numeric;
				}
				else
				{
					// Save value-type if Numeric was unset.
					if (valueType == ParameterTextValueType.Numeric)
					{
						valueType = ParameterTextValueType.Text;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the minimum value of a numeric parameter.
		/// </summary>
		public int  MinNumericValue
		{
			get
			{
				return minNumericValue;
			}
			set
			{
				minNumericValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum value of a numeric parameter.
		/// </summary>
		public int  MaxNumericValue
		{
			get
			{
				return maxNumericValue;
			}
			set
			{
				maxNumericValue = value;
			}
		}

		/// <summary>
		/// Specifies the maximum number of characters that a user can enter.
		/// </summary>
		public int LimitText
		{
			get
			{
				return this.limitText;
			}

			set
			{
				this.limitText = value;
			}
		}

		/// <summary>
		/// Determines whether the empty text value is valid for the parameter.
		/// </summary>
		public bool AllowEmptyValue
		{
			get
			{
				return allowEmptyValue;
			}
			set
			{
				allowEmptyValue = value;
			}
		}

		/// <summary>
		/// Value type.
		/// </summary>
		public ParameterTextValueType ValueType
		{
			get
			{
				return valueType;
			}
			set
			{
				valueType = value;
			}
		}
		#endregion /* IAdmParameterText Members */

		#region AdmParameterBase overridable implementation
		/// <summary>
		/// Returns the parameter type.
		/// </summary>
		protected override ADM_PARAMETERTYPE_ENUM ParameterType
		{
			get
			{
				return ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_TEXT;
			}
		}

		/// <summary>
		/// Validates the value and converts it to its string representation.
		/// </summary>
		/// <param name="valueArg">The value to convert.</param>
		/// <param name="valueTargetArg">The value is intended to use in the LDAP-filter or not.
		/// Otherwise value returns as is.</param>
		/// <returns>String representation of value.</returns>
		public override string ValueToString(object valueArg,
			ADM_VALUETARGET_ENUM valueTargetArg)
		{
			string value = string.Empty;

			if (null != valueArg)
			{
				string s = valueArg as string;
				// Non-string values go through ConvertValueToString. Strings are used as they are.
				value = (s != null) ? s : AdmParameterText.ConvertValueToString(valueArg);
			}

			// A null argument has already become an empty string here, so null and "" are treated
			// alike. Both are rejected unless AllowEmptyValue is set.
			if ((!AllowEmptyValue) && (String.IsNullOrEmpty(value)))
			{
				throw new InvalidParameterValueException(
					String.Format(CultureInfo.CurrentCulture,
					ParameterStrings.ErrorParamValueCannotBeEmptyTemplate,
					DisplayName)
				);
			}

			// An empty value that was allowed skips the length and numeric checks entirely, so an
			// empty numeric parameter is accepted.
			if (!String.IsNullOrEmpty(value))
			{
				// A LimitText of zero or less means there is no length limit. For example, with
				// LimitText 5, "abcdef" (6 characters) is rejected.
				if (LimitText > 0)
				{
					if (value.Length > LimitText)
					{
						throw new InvalidParameterValueException(
							String.Format(CultureInfo.CurrentCulture,
							ParameterStrings.ErrorParamValueLengthExceedsMaxTemplate,
							DisplayName,
							LimitText)
							);
					}
				}

				if (Numeric)
				{
					// This is a configuration error rather than a bad value, so it raises
					// InvalidOperationException instead of InvalidParameterValueException.
					if (MinNumericValue > MaxNumericValue)
					{
						throw new InvalidOperationException(
							String.Format(CultureInfo.CurrentCulture,
							ParameterStrings.ErrorParamMinValueGreaterThanMaxTemplate,
							DisplayName)
						);
					}

					// When either bound differs from its int default, the value is parsed as an
					// invariant-culture integer and checked against the range. Only with both
					// bounds at their defaults does the looser IsValidNumeric check apply.
					if (!((MinNumericValue == int.MinValue)
						&& (MaxNumericValue == int.MaxValue)))
					{
						int c;
						// For example, with MinNumericValue 1 and MaxNumericValue 10, "5" passes
						// and "0" fails the minimum check.
						c = Int32.Parse(value, CultureInfo.InvariantCulture);
						if ((c < MinNumericValue))
						{
							throw new InvalidParameterValueException(
								String.Format(CultureInfo.CurrentCulture,
								ParameterStrings.ErrorParamValueLessThanMinTemplate,
								DisplayName,
								MinNumericValue.ToString("G", CultureInfo.InvariantCulture))
							);
						}
						else if ((c > MaxNumericValue))
						{
							throw new InvalidParameterValueException(
								String.Format(CultureInfo.CurrentCulture,
								ParameterStrings.ErrorParamValueGreaterThanMaxTemplate,
								DisplayName,
								MaxNumericValue.ToString("G", CultureInfo.InvariantCulture)
								)
							);
						}
					}
					else if (!IsValidNumeric(value))
					{
						throw new InvalidParameterValueException(ParameterStrings.ErrorParamValueNotValidNumeric);
					}
				}
			}

			// Only values meant for an LDAP filter are escaped. Every other target gets the
			// validated text unchanged.
			if (ADM_VALUETARGET_ENUM.ADM_VALUETARGET_SEARCHFILTER != valueTargetArg)
			{
				return value;
			}

			return Transform.EscapeLdapFilterValue(value);
		}

		#endregion

		#region AdmParameterBase Xml serialization overridable implementation
		/// <summary>
		/// Overridable. Writes type specific data to the specified <see cref="XmlWriter"/>.
		/// </summary>
		/// <param name="writer"><see cref="XmlWriter"/> to write parameter to.</param>
		/// <exception cref="ArgumentException">Argument <paramref name="writer"/> is a <see langword="null"/> reference.</exception>
		protected override void WriteXmlTypeSpecific(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// The version attribute is written first, followed by the type-specific attributes.
			XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);

			XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeValueType, null, (int)valueType);
			// Numeric is written next to valueType so that readers checking only the numeric flag
			// still see numeric parameters.
			XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeNumeric, null, Numeric);
			XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeMinNumericValue, null, minNumericValue);
			XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeMaxNumericValue, null, maxNumericValue);
			XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeLimitText, null, limitText);
			XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeAllowEmptyValue, null, allowEmptyValue);
		}

		/// <summary>
		/// Overridable. Reads type specific Xml attribies from the <see cref="XmlReader"/> and assigns them to it's class members.
		/// </summary>
		/// <param name="reader">A <see cref="XmlReader"/> containing the serialized object.</param>
		/// <exception cref="ArgumentException">Argument <paramref name="reader"/> is a <see langword="null"/> reference.</exception>
		protected override void ReadXmlTypeSpecific(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			// The numeric flag takes priority over valueType when reading. A stored numeric="true"
			// wins whatever valueType holds.
			if (XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeNumeric, null, false))
			{
				// Absence of the value treated as Regular value (for compatibility with previous versions).
				valueType = ParameterTextValueType.Numeric;
			}
			else
			{
				valueType = (ParameterTextValueType)XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeValueType, null, false);
			}

			// Each attribute is read with the same helper call pattern, passing false as the last
			// argument, so the resulting values depend on that helper's handling of absent
			// attributes.
			minNumericValue = XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeMinNumericValue, null, false);
			maxNumericValue = XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeMaxNumericValue, null, false);
			limitText = XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeLimitText, null, false);
			allowEmptyValue = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeAllowEmptyValue, null, false);
		}
		#endregion

		#region Internals
		/// <summary>
		/// This returns a clone in which only a non-empty string DefaultValue has its value
		/// references resolved. The original instance is left unchanged.
		/// </summary>
		internal override AdmParameterBase ResolveValueReferences(
			IResolveValueReferenceContextFactory contextFactory,
			out string[] warnings)
		{
			// warnings stays null, not an empty array, when resolving produces no warnings.
			warnings = null;
			var result = (AdmParameterText)this.MemberwiseClone(false);

			List<string> warningsList = new List<string>();

			string defaultValue = this.DefaultValue as String;
			if (!string.IsNullOrEmpty(defaultValue))
			{
				result.DefaultValue = ResolveValueReferenceInParameterConfig(
					defaultValue, contextFactory, null, warningsList);
			}

			if (warningsList.Count > 0)
			{
				warnings = warningsList.ToArray();
			}

			return result;
		}

		/// <summary>
		/// Checks that the specified string does contain a valid numeric value.
		/// </summary>
		/// <param name="value">Value to check.</param>
		/// <returns>true if passed value does contain correct numeric, false otherwise.</returns>
		internal static bool IsValidNumeric(string value)
		{
			// Empty or null input counts as valid numeric. Emptiness is policed separately by
			// AllowEmptyValue.
			if (string.IsNullOrEmpty(value))
				return true;

			// Check decimal
			int i;
			float f;
			// Decimal input is parsed with the current culture, so the accepted decimal separator
			// follows the thread culture. Float syntax is accepted here as well as integers.
			if (int.TryParse(value, System.Globalization.CultureInfo.CurrentCulture, out i) ||
			    float.TryParse(value, System.Globalization.CultureInfo.CurrentCulture, out f))
			{
				return true;
			}

			// Check hex
			if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) &&
				int.TryParse(value.AsSpan("0x".Length), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out i))
			{
				return true;
			}

			// Check binary
			if (value.StartsWith("0b", StringComparison.OrdinalIgnoreCase) &&
#if NET
				int.TryParse(value.AsSpan("0b".Length), System.Globalization.NumberStyles.BinaryNumber, System.Globalization.CultureInfo.CurrentCulture, out i))
#else
				value.Substring("0b".Length).Trim(' ', '\t', '\n', '\v', '\f', '\r') is { Length: > 0 and <= 32 } binary && binary.All(c => c == '0' || c == '1'))
#endif
			{
				return true;
			}

			return false;
		}
		#endregion
	}
}
