/*
 * Treats a checkbox parameter as a two-way mapping between integer check states and three
 * configurable strings, with an optional third (undetermined) state. GetStateByValue and
 * DefaultState turn a string or number into a state, while ValueToString turns a state back into
 * the configured string and escapes it for LDAP when the target is not regular. The XML methods
 * store the three strings and the three-state flag as attributes. ResolveValueReferences returns a
 * clone whose strings have their value references resolved. It also turns a default value that
 * resolves to an integer from 0 to 2, or to a boolean, into an integer state.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Parameters
{
    /// <summary>
    /// Represents a checkbox parameter, that can take one of two (or three) values or states.
    /// </summary>
    [ComVisible(true)]
    public class AdmParameterCheck : AdmParameterBase, IAdmParameterCheck
    {
        #region Constants

        private const string CurrentXmlVersion = "1.0";

        /// <summary>
        /// The writer and reader use these same names, so renaming one breaks reading of XML
        /// written with the other name.
        /// </summary>
        private const string XmlAttributeValueChecked       = "valChecked";
        private const string XmlAttributeValueUnchecked     = "valUnchecked";
        private const string XmlAttributeValueUndetermined  = "valUndetermined";
        private const string XmlAttributeThreeStateCheck    = "threeStateCheck";

        #endregion

        #region Fields

        /// <summary>
        /// Only ValueToString reads this flag, to reject the undetermined state; GetStateByValue
        /// can still return undetermined when it is false.
        /// </summary>
        private bool threeStateCheck;

        /// <summary>
        /// All three values start empty, so on a fresh instance an empty string matches the
        /// unchecked comparison first and maps to unchecked.
        /// </summary>
        private string valueWhenChecked     = string.Empty;
        private string valueWhenUnchecked   = string.Empty;
        private string valueWhenUndetermined = string.Empty;

        #endregion

        #region IAdmParameterCheck members

        /// <summary>Gets or sets the value, that correspond to the checked state.</summary>
        public string ValueWhenChecked
        {
            get { return valueWhenChecked; }
            set { valueWhenChecked = value; }
        }

        /// <summary>Gets or sets the value, that correspond to the unchecked state.</summary>
        public string ValueWhenUnchecked
        {
            get { return valueWhenUnchecked; }
            set { valueWhenUnchecked = value; }
        }

        /// <summary>Gets or sets the value, that correspond to the undetermined (gray) state.</summary>
        public string ValueWhenUndetermined
        {
            get { return valueWhenUndetermined; }
            set { valueWhenUndetermined = value; }
        }

        /// <summary>Gets or sets a value indicating whether the checkbox is three-state or not.</summary>
        public bool ThreeStateCheck
        {
            get { return threeStateCheck; }
            set { threeStateCheck = value; }
        }

        /// <summary>Translates string value to its state.</summary>
        /// <param name="valueArg">The value, that should be translated.</param>
        /// <returns>The integer value whose meaning depends on the values
        /// of <see cref="ValueWhenUnchecked"/>, <see cref="ValueWhenChecked"/>, and
        /// <see cref="ValueWhenUndetermined"/> properties.</returns>
        public int GetStateByValue(object valueArg)
        {
            // A non-string, or an empty string, is compared through its ConvertValueToString form,
            // so a boxed number is matched by its text.
            string strValue = valueArg as string;
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = AdmParameterBase.ConvertValueToString(valueArg);
            }

            // Comparisons are ordinal and run unchecked, then checked, then undetermined, so when
            // two configured values are equal the earlier state wins; with both unchecked and
            // checked set to "1", "1" yields unchecked.
            if (StringComparer.Ordinal.Equals(strValue, this.ValueWhenUnchecked))
            {
                return (int)ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_UNCHECKED;
            }
            else if (StringComparer.Ordinal.Equals(strValue, this.ValueWhenChecked))
            {
                return (int)ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_CHECKED;
            }
            else if (StringComparer.Ordinal.Equals(strValue, this.ValueWhenUndetermined))
            {
                return (int)ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_UNDETERMINED;
            }
            else
            {
                // Any value matching none of the configured strings is treated as unchecked rather
                // than rejected.
                return (int)ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_UNCHECKED;
            }
        }

        /// <summary>Returns default state of the checkbox.</summary>
        public int DefaultState
        {
            get
            {
                // A string default is matched against the configured values, not parsed as a
                // number, so "1" gives unchecked unless one of the values is "1".
                string strVal = DefaultValue as string;
                if (strVal != null)
                {
                    return this.GetStateByValue(strVal);
                }

                int? defaultState = null;

                // try to convert the value to Int32
                try
                {
                    // Non-string defaults such as a boxed int or a bool go through
                    // Convert.ToInt32, so true becomes 1; the result is not range-checked, so a
                    // default of 5 is returned as 5.
                    defaultState = Convert.ToInt32(DefaultValue, CultureInfo.InvariantCulture);
                }
                catch (FormatException) { }
                catch (InvalidCastException) { }
                catch (OverflowException) { }

                // When direct conversion failed, the text form gets one more chance as an
                // invariant-culture integer before falling back to unchecked.
                if (defaultState == null)
                {
                    // not int, try to parse the string representation of the value
                    string value = AdmParameterBase.ConvertValueToString(DefaultValue);

                    try
                    {
                        defaultState = int.Parse(value, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException) { }
                    catch (OverflowException) { }

                    if (defaultState == null)
                    {
                        return (int)ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_UNCHECKED;
                    }
                }

                return defaultState.Value;
            }
        }


        #endregion

        #region AdmParameterBase members

        /// <summary>Gets parameter type.</summary>
        protected override ADM_PARAMETERTYPE_ENUM ParameterType
        {
            get { return ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK; }
        }

        /// <summary>
        /// Gets the string, that represents the parameter.
        /// </summary>
        /// <param name="valueArg">The string, that represents the parameter. Should be convertable to Boolean</param>
        /// <param name="valueTargetArg">Value target.</param>
        /// <returns>
        /// The string, that represents the parameter.
        /// </returns>
        public override string ValueToString(object valueArg, ADM_VALUETARGET_ENUM valueTargetArg)
        {
            // Null is rejected here before ConvertToInt32 runs.
            if (valueArg == null)
            {
                throw new InvalidParameterValueException(string.Format(CultureInfo.CurrentCulture,
                    ParameterStrings.ErrorParamValueCannotBeEmptyTemplate, this.DisplayName));
            }

            // This can throw FormatException for text that is neither an integer nor a boolean,
            // such as "yes"; an empty string gives unchecked.
            int state = ConvertToInt32(valueArg);

            string value;
            switch ((ADM_PARAMETERCHECKSTATE_ENUM)state)
            {
                case ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_UNCHECKED:
                    value = this.ValueWhenUnchecked;
                    break;

                case ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_CHECKED:
                    value = this.ValueWhenChecked;
                    break;

                case ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_UNDETERMINED:
                    // The undetermined state is accepted only when the checkbox is configured as
                    // three-state.
                    if (!this.ThreeStateCheck)
                    {
                        throw new InvalidParameterValueException(string.Format(
                            CultureInfo.CurrentCulture, ParameterStrings.ErrorUndeterminedStateNotAllowedForParamTemplate,
                            this.DisplayName));
                    }
                    value = this.ValueWhenUndetermined;
                    break;

                // Any integer outside the three states, for example an out-of-range value returned
                // unchanged by ConvertToInt32, is rejected here.
                default:
                    throw new InvalidParameterValueException(string.Format(
                        CultureInfo.CurrentCulture, ParameterStrings.ErrorInvalidValueForParamTemplate, this.DisplayName));
            }

            switch (valueTargetArg)
            {
                case ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR:
                    return value;

                default: //.ADM_VALUE_FOR_LDAP
                    return Transform.EscapeLdapFilterValue(value);
            }
        }
        #endregion

        #region IXmlSerializable members

        /// <summary>Serializes private properties to XML writer.</summary>
        /// <param name="writer">XmlWriter to serialize at.</param>
        protected override void WriteXmlTypeSpecific(System.Xml.XmlWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            // The version attribute is written before the type-specific attributes; the reader
            // does not check it.
            XmlSerializationHelper.WriteVersionAttribute(writer, CurrentXmlVersion);

            writer.WriteAttributeString(XmlAttributeValueChecked, this.valueWhenChecked);
            writer.WriteAttributeString(XmlAttributeValueUnchecked, this.valueWhenUnchecked);
            writer.WriteAttributeString(XmlAttributeValueUndetermined, this.valueWhenUndetermined);
            // The threeStateCheck flag is written through the helper so that it is read back by
            // ReadBoolAttribute with the same name.
            XmlSerializationHelper.WriteBoolAttribute(writer, XmlAttributeThreeStateCheck, null, this.threeStateCheck);
        }

        /// <summary>Deserializes object from XML reader.</summary>
        /// <param name="reader">XmlReader to deserialize from.</param>
        protected override void ReadXmlTypeSpecific(System.Xml.XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");

            this.valueWhenChecked = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributeValueChecked, null, true);
            this.valueWhenUnchecked = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributeValueUnchecked, null, true);
            this.valueWhenUndetermined = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributeValueUndetermined, null, true);
            this.threeStateCheck = XmlSerializationHelper.ReadBoolAttribute(reader, XmlAttributeThreeStateCheck, null, true);
        }
        #endregion

        #region ISupportValueReferences Methods

        /// <summary>
        /// Resolves value references.
        /// </summary>
        /// <param name="contextFactory">
        /// If not <see langword="null"/>, this factory is used to create instances of <see cref="IResolveValueReferenceContext"/> that is passed to resolvers.
        /// </param>
        /// <param name="warnings">
        /// Any warnings encountered during resolving.
        /// </param>
        internal override AdmParameterBase ResolveValueReferences(IResolveValueReferenceContextFactory contextFactory, out string[] warnings)
        {
            warnings = null;
            // Work is done on a clone, so the configured instance keeps its unresolved strings and
            // can be resolved again with another context.
            AdmParameterCheck resolvedParameter = (AdmParameterCheck)MemberwiseClone(false);

            var warningsList = new System.Collections.Generic.List<string>();

            // Only a non-empty string default is resolved; a default that is already a number or a
            // bool is left as the clone holds it.
            string defaultValue = DefaultValue as string;
            if ( !string.IsNullOrEmpty(defaultValue) )
            {
                string resolvedValue = ResolveValueReferenceInParameterConfig(defaultValue, contextFactory, null, warningsList);

                // This stays true when the resolved text is empty, is an integer outside 0 to 2,
                // or is neither an integer nor a boolean; in those cases the clone gets the
                // original string back.
                bool defaultParsed = true;

                if ( !string.IsNullOrEmpty(resolvedValue) )
                {
                    int integerValue;
                    // NumberStyles.Number accepts signs, group separators and a zero fraction, so
                    // "1.0" parses to 1, while "1.5" fails and is then tried as a boolean.
                    if ( int.TryParse(resolvedValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out integerValue) )
                    {
                        // An integer such as "3" parses but is out of range; since the boolean
                        // branch is only the else of the parse, no boolean attempt follows.
                        if ( integerValue >= 0 && integerValue <= 2 )
                        {
                            resolvedParameter.DefaultValue = integerValue;
                            defaultParsed = false;
                        }
                    }
                    else
                    {
                        bool boolResult = false;
                        if ( bool.TryParse(resolvedValue, out boolResult) )
                        {
                            // A resolved "true" or "false" (case-insensitive) becomes 1 or 0, the
                            // same mapping ConvertToInt32 uses.
                            resolvedParameter.DefaultValue = boolResult ? 1 : 0;
                            defaultParsed = false;
                        }
                    }
                }

                if( defaultParsed )
                {
                    resolvedParameter.DefaultValue = defaultValue;
                }
            }

            // The three configured strings are always resolved, and their warnings collect in the
            // same list as the default's.
            resolvedParameter.ValueWhenChecked = ResolveValueReferenceInParameterConfig(ValueWhenChecked, contextFactory, null, warningsList);
            resolvedParameter.ValueWhenUnchecked = ResolveValueReferenceInParameterConfig(ValueWhenUnchecked, contextFactory, null, warningsList);
            resolvedParameter.ValueWhenUndetermined = ResolveValueReferenceInParameterConfig(ValueWhenUndetermined, contextFactory, null, warningsList);

            // warnings remains null, not an empty array, when nothing was reported.
            if (warningsList.Count > 0)
            {
                warnings = warningsList.ToArray();
            }
            return resolvedParameter;
        }

        #endregion ISupportValueReferences Methods

        #region Private static helper methods

        /// <summary>
        /// Converts a state given as an empty string, number, bool or text to an integer for
        /// ValueToString; the result is not range-checked here.
        /// </summary>
        internal static int ConvertToInt32(object val)
        {
            string strVal = val as string;
            if (strVal != null)
            {
                // Only an empty string reaches this branch, since a null string fails the check
                // above; it maps to unchecked instead of failing conversion.
                if (string.IsNullOrEmpty(strVal))
                {
                    return (int)ADM_PARAMETERCHECKSTATE_ENUM.ADM_PARAMETERCHECKSTATE_UNCHECKED;
                }
            }

            int? value = null;

            // try to convert the value to Int32
            try
            {
                // Convert.ToInt32 handles numeric types, bools and numeric strings; text like
                // "True" throws FormatException here and is handled by the boolean parse below.
                value = Convert.ToInt32(val, CultureInfo.InvariantCulture);
            }
            catch (FormatException) { }
            catch (InvalidCastException) { }
            catch (OverflowException) { }

            if (value != null)
            {
                return value.Value;
            }

            // not int, try to convert the value to Boolean, then to Int32
            string valueStr = ConvertValueToString(val);

            bool booleanValue;
            if (Boolean.TryParse(valueStr, out booleanValue))
            {
                return booleanValue ? 1 : 0;
            }
            else
            {
                // Text that is neither a boolean nor an integer throws FormatException from here
                // to the caller.
                return int.Parse(valueStr, CultureInfo.InvariantCulture);
            }
        }

        #endregion
    }
}
