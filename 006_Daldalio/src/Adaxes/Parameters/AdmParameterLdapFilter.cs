using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Parameters
{
    #region AdmParameterLdapFilter

    /// <summary>
    /// Represents an LDAP filter parameter.
    /// </summary>
    /// <remarks>Objects that implement this interface can be created by using the
    /// CreateParameter method of the  IAdmParametersController in the GetParameters method of a
    /// button/hyperlink and then customized as needed.
    /// The object that implements this interface is passed to a button's/hyperlink's
    /// GetParameters method when a button/hyperlink is initialized, and must be returned from a TargetParameters method when a button is executed.
    /// </remarks>
    [ComVisible(true)]
    public class AdmParameterLdapFilter : AdmParameterBase, IAdmParameterLdapFilter 
    {
        #region Private members

        bool allowEmptyValue;

        const string CurrentXmlVersion = "1.0";

        const string XmlAttributeAllowEmptyValue = "allowEmptyValue";

        #endregion // Private members

        #region Properties

        /// <summary>
        /// Gets or sets a value which indicates whether the value of this parameter is optional.
        /// </summary>
        /// <remarks>
        /// The values are TRUE or FALSE (default).
        /// </remarks>
        public bool AllowEmptyValue
        {
            get { return allowEmptyValue; }
            set { allowEmptyValue = value; }
        }

        protected override ADM_PARAMETERTYPE_ENUM ParameterType
        {
            get { return ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LDAPFILTER; }
        }

        #endregion // Properties

        #region methods

        /// <summary>
        /// Returns a string representation of the specified value.
        /// </summary>
        /// <param name="valueArg">Object that represents value.</param>
        /// <param name="valueTargetArg">Target client of value.</param>
        /// <returns>A string representation of the specified value. </returns>
        /// <exception cref="COMException">Object is in form which is unsupported by this parameter.</exception>
        public override string ValueToString(object valueArg, ADM_VALUETARGET_ENUM valueTargetArg)
        {
            //unpack value
            string iValue = string.Empty;
            // Null input becomes empty, so it is rejected below unless AllowEmptyValue is set.
            if (valueArg != null)
            {
                string strValue = valueArg as string;
                if (strValue != null)
                {
                    iValue = strValue;
                }
                else
                {
                    iValue = ConvertValueToString(valueArg);
                }
            }

            // The filter text is returned as-is and unescaped whatever the target, because the
            // value is itself a filter.
            if (AllowEmptyValue == false && string.IsNullOrEmpty(iValue))
            {
                string message = string.Format(CultureInfo.CurrentCulture,
                    Adsi.Resources.ParameterStrings.ErrorParamValueCannotBeEmptyTemplate,
                    DisplayName);
                throw new InvalidParameterValueException(message);
            }

            return iValue;
        }

        protected override void WriteXmlTypeSpecific(XmlWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            //Add current xml version attirbute
            XmlSerializationHelper.WriteVersionAttribute(writer, CurrentXmlVersion);

            XmlSerializationHelper.WriteBoolAttribute(
                writer, XmlAttributeAllowEmptyValue, null, allowEmptyValue);
        }

        protected override void ReadXmlTypeSpecific(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");

            // Only this attribute is read and the reader is not moved, unlike the AD object
            // parameter, which consumes its end tag.
            allowEmptyValue = XmlSerializationHelper.ReadBoolAttribute(
                reader, XmlAttributeAllowEmptyValue, null, true);
        }

        internal override AdmParameterBase ResolveValueReferences(
            IResolveValueReferenceContextFactory contextFactory, out string[] warnings)
        {
            warnings = null;
            AdmParameterLdapFilter resolvedParam = (AdmParameterLdapFilter)this.MemberwiseClone(false);
            var warningsList = new System.Collections.Generic.List<string>();

            string single = DefaultValue as string;
            // Only a single string default is resolved; a default of any other type is carried
            // over by the clone unchanged.
            if (!string.IsNullOrEmpty(single))
            {
                resolvedParam.DefaultValue = ResolveValueReferenceInParameterConfig(
                    single, contextFactory, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_SEARCHFILTER, null, warningsList);
            }
            if (warningsList.Count > 0)
                warnings = warningsList.ToArray();

            return resolvedParam;
        }
        #endregion //methods
    }
    #endregion //AdmParameterLdapFilter


}
