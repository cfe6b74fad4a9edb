using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Parameters
{
    /// <summary>
    /// This parameter type allows to select date and time.
    /// </summary>
    [ComVisible(true)]
    public class AdmParameterDateTime : AdmParameterBase, IAdmParameterDateTime
    {
        #region Constants

        private const string CurrentXmlVersion = "1.0";

        private const string XmlAttributeAllowChangeTime = "allowChangeTime";
        private const string XmlElementMinDate = "minDate";
        private const string XmlElementMaxDate = "maxDate";

        #endregion

        #region Fields

        private bool allowChangeTime;
        private object minDate;
        private object maxDate;

        #endregion

        #region IAdmParameterDateTime members

        /// <summary>
        /// Gets or sets a value indicating whether the user is allowed to select time of day.
        /// </summary>
        public bool AllowChangeTime
        {
            get { return this.allowChangeTime; }
            set { this.allowChangeTime = value; }
        }

        /// <summary>
        /// Gets or sets the earliest date to be displayed in the selection list. Default is <see langword="null" />.
        /// </summary>
        /// <remarks>
        /// If the property has some value, it must be one of the following:
        /// <list type="bullet">
        /// <item>
        ///     <see cref="IADsLargeInteger" /> objects (usually LDAP attributes)
        /// </item>
        /// <item>
        ///     List of DateTime string constants like "Now" or "Today + 1;Time: 00:00:00"
        /// </item>
        /// </list>
        /// </remarks>
        public object MinDate
        {
            get { return this.minDate; }
            set { this.minDate = value; }
        }

        /// <summary>
        /// Gets or sets the latest date to be displayed in the selection list. Default is <see langword="null" />.
        /// </summary>
        /// <remarks>
        /// If the property has some value, it must be one of the following:
        /// <list type="bullet">
        /// <item>
        ///     <see cref="IADsLargeInteger" /> objects (usually LDAP attributes)
        /// </item>
        /// <item>
        ///     List of DateTime string constants like "Now" or "Today + 1;Time: 00:00:00"
        /// </item>
        /// </list>
        /// </remarks>
        public object MaxDate
        {
            get { return this.maxDate; }
            set { this.maxDate = value; }
        }

        #endregion

        #region AdmParameterBase members

        /// <summary>Gets parameter type.</summary>
        protected override ADM_PARAMETERTYPE_ENUM ParameterType
        {
            get { return ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DATETIME; }
        }

        /// <summary>
        /// Gets the string, that represents the parameter.
        /// </summary>
        /// <param name="valueArg">The string, that represents the parameter. Should be convertable to DateTime</param>
        /// <param name="valueTargetArg">Value target.</param>
        /// <returns>Value to use.</returns>
        public override string ValueToString(object valueArg, ADM_VALUETARGET_ENUM valueTargetArg)
        {
            // A string holding value references is passed through unchecked: it is only escaped
            // for LDAP, with no MinDate or MaxDate check and no date conversion.
            string strVal = valueArg as string;

            if (valueArg == null || (strVal != null && strVal == string.Empty))
            {
                throw new InvalidParameterValueException(string.Format(CultureInfo.CurrentCulture, 
                    ParameterStrings.ErrorParamValueCannotBeEmptyTemplate, this.DisplayName));
            }

            if (ValueReferenceExpression.ContainsValueReferences(strVal))
            {
                switch (valueTargetArg)
                {
                    case ADM_VALUETARGET_ENUM.ADM_VALUETARGET_SEARCHFILTER:
                        return Transform.EscapeLdapFilterValue(strVal);
                    default:
                        return strVal;
                }
            }
            else
            {
                DateTime? val = ConvertToDateTime(valueArg);
                if (val == null)
                {
                    string sval = ConvertValueToString(valueArg);
                    // "never" and "unspecified" are accepted in any case. Scripts get the word
                    // itself; other targets treat it as DateTime.MaxValue, so it then fails if a
                    // MaxDate is set.
                    if (StringComparer.OrdinalIgnoreCase.Equals(sval, "never") || StringComparer.OrdinalIgnoreCase.Equals(sval, "unspecified"))
                    {
                        if (valueTargetArg == ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR)
                        {
                            return sval;
                        }
                        else
                        {
                            val = System.DateTime.MaxValue;
                        }
                    }
                    else
                    {
                        // Anything else must parse with the invariant culture, or a
                        // FormatException propagates.
                        val = DateTime.Parse(sval, CultureInfo.InvariantCulture);
                    }
                }
                DateTime? mindate = ConvertToDateTime(this.MinDate);
                DateTime? maxdate = ConvertToDateTime(this.MaxDate);

                //convert dates values stored as utc to localtime
                if ( val.Value.Kind == DateTimeKind.Utc )
                {
                    val = val.Value.ToLocalTime();
                }

                if ( mindate != null )
                {
                    mindate = mindate.Value.ToLocalTime();
                }

                if ( maxdate != null )
                {
                    maxdate = maxdate.Value.ToLocalTime();
                }

                // Bounds set with MinDate later than MaxDate are a configuration error, so this
                // throws InvalidOperationException rather than a value error.
                if ((mindate != null && maxdate != null) && (mindate.Value > maxdate.Value))
                {
                    throw new System.InvalidOperationException(string.Format(CultureInfo.CurrentCulture, 
                        ParameterStrings.ErrorParamMinValueGreaterThanMaxTemplate, DisplayName));
                }

                if (mindate != null && val < mindate.Value)
                {
                    throw new InvalidParameterValueException(string.Format(CultureInfo.CurrentCulture, 
                        ParameterStrings.ErrorParamValueLessThanMinTemplate, DisplayName, 
                        mindate.Value.ToString("G", DateTimeFormatInfo.CurrentInfo)));
                }
                if (maxdate != null && val > maxdate.Value)
                {
                    throw new InvalidParameterValueException(string.Format(CultureInfo.CurrentCulture, 
                        ParameterStrings.ErrorParamValueGreaterThanMaxTemplate, DisplayName, 
                        maxdate.Value.ToString("G", DateTimeFormatInfo.CurrentInfo )));
                }

                switch (valueTargetArg)
                {
                    case ADM_VALUETARGET_ENUM.ADM_VALUETARGET_SEARCHFILTER:
                        // For LDAP output, local time is turned back into UTC before being written
                        // as generalized time.
                        return Transform.ToGeneralizedTime( val.Value.Kind == DateTimeKind.Local ? val.Value.ToUniversalTime() : val.Value );
                    default:
                        return ConvertValueToString(val.Value);
                }
            }
        }
        #endregion

        #region IXmlSerializable members

        /// <summary>Serializes private properties to XML writer.</summary>
        /// <param name="writer">XmlWriter to serialize at.</param>
        protected override void WriteXmlTypeSpecific(System.Xml.XmlWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            XmlSerializationHelper.WriteVersionAttribute(writer, CurrentXmlVersion);

            XmlSerializationHelper.WriteBoolAttribute(writer, XmlAttributeAllowChangeTime, null, allowChangeTime);

            // Both date elements are always written, empty when unset; the reader depends on
            // finding both.
            writer.WriteStartElement(XmlElementMinDate);
            if (minDate != null) { XmlSerializationHelper.WriteSerializedObjectAsBase64(writer, minDate); }
            writer.WriteEndElement();

            writer.WriteStartElement(XmlElementMaxDate);
            if (maxDate != null) { XmlSerializationHelper.WriteSerializedObjectAsBase64(writer, maxDate); }
            writer.WriteEndElement();
        }

        /// <summary>Deserializes object from XML reader.</summary>
        /// <param name="reader">XmlReader to deserialize from.</param>
        protected override void ReadXmlTypeSpecific(System.Xml.XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");

            allowChangeTime = XmlSerializationHelper.ReadBoolAttribute(reader, XmlAttributeAllowChangeTime, null, true);

            // ReadToFollowing relies on minDate coming before maxDate, which is the order the
            // writer uses.
            reader.ReadToFollowing(XmlElementMinDate);

            if (reader.IsEmptyElement)
            {
                minDate = null;
            }
            else
            {
                reader.Read();
                minDate = XmlSerializationHelper.ReadSerializedObjectAsBase64(reader);
            }

            reader.ReadToFollowing(XmlElementMaxDate);

            if (reader.IsEmptyElement)
            {
                maxDate = null;
            }
            else
            {
                reader.Read();
                maxDate = XmlSerializationHelper.ReadSerializedObjectAsBase64(reader);
            }

            // Moves the reader past the current node once both date elements have been read.
            reader.Read();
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
            AdmParameterDateTime resolvedParameter = (AdmParameterDateTime) MemberwiseClone(false);

            var warningsList = new System.Collections.Generic.List<string>();

            // Only string bounds and defaults are resolved; IADsLargeInteger bounds are carried
            // over to the clone as they are.
            string minDateStr = MinDate as string;
            if ( !string.IsNullOrEmpty(minDateStr) )
            {
                resolvedParameter.MinDate = ResolveValueReferenceInDateParameterConfig(minDateStr, contextFactory, null, warningsList);
            }

            string maxDateStr = MaxDate as string;
            if ( !string.IsNullOrEmpty(maxDateStr) )
            {
                resolvedParameter.MaxDate = ResolveValueReferenceInDateParameterConfig(maxDateStr, contextFactory, null, warningsList);
            }

            string defaultValue = DefaultValue as string;
            if ( !string.IsNullOrEmpty(defaultValue) )
            {
                resolvedParameter.DefaultValue = ResolveValueReferenceInDateParameterConfig(defaultValue, contextFactory, null, warningsList);
            }

            if (warningsList.Count > 0)
            {
                warnings = warningsList.ToArray();
            }
            return resolvedParameter;
        }

        #endregion ISupportValueReferences Methods

        #region Private static helper methods

        /// <summary>
        /// Returns null for null input or for values Convert.ToDateTime cannot handle (format or
        /// cast errors), so ValueToString can try the special words and invariant parsing next.
        /// </summary>
        internal static DateTime? ConvertToDateTime(object obj)
        {
            if (obj == null) return null;

            DateTime? time = null;

            IADsLargeInteger lintVal = obj as IADsLargeInteger;
            if (lintVal != null)
            {
                time = AdsiConvert.ToDateTime(lintVal);
                // Large-integer values with an unspecified kind are marked as UTC.
                if (time.Value.Kind == DateTimeKind.Unspecified)
                {
                    time = DateTime.SpecifyKind(time.Value, DateTimeKind.Utc);
                }
            }
            else
            {
                try
                {
                    // Parsing here uses the current culture; ValueToString uses the invariant
                    // culture as a fallback.
                    time = Convert.ToDateTime(obj, CultureInfo.CurrentCulture);
                    if (time.Value.Kind == DateTimeKind.Unspecified)
                    {
                        // Converted values with an unspecified kind are marked as local time.
                        time = DateTime.SpecifyKind(time.Value, DateTimeKind.Local);
                    }
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
            }

            return time;
        }
        #endregion
    }
}
