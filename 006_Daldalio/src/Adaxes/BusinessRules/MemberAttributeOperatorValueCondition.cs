/*
 * Decides whether the object named in a command's "member" action value satisfies an attribute
 * comparison, and describes that rule as plain text or XML. Test reads exactly one DN from the
 * command, binds to that object asking only for the configured attribute, reads its values and
 * passes them to the inherited Test(object[]) comparison. A missing or ambiguous DN, or a failed
 * bind, gives false instead of an exception. Both description methods share one builder, which
 * ignores the object name and picks one of four templates.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.BusinessRules
{
    /// <summary>
    /// Condition to check the member object for attribute value
    /// </summary>
    [Guid("2AF5A1D0-34AF-4368-9391-5ED3025E9F75")]
    [DirectorySerializable]
    [ComVisible(true)]
    public class MemberAttributeOperatorValueCondition : AttributeOperatorValueConditionBase,
                                                         IAdmMemberAttrOperatorValueCondition
    {
        /// <summary>
        /// Create a new instance of the condition
        /// </summary>
        public MemberAttributeOperatorValueCondition()
        {
        }

        /// <summary>
        /// Create a new instance of the condition
        /// </summary>
        /// <param name="clientContext"></param>
        /// <param name="pipelined"></param>
        public MemberAttributeOperatorValueCondition(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Create a new instance of the condition
        /// </summary>
        /// <param name="attributeName"></param>
        /// <param name="comparisonOperator"></param>
        /// <param name="attributeValue"></param>
        /// <param name="caseSensitive"></param>
        /// <param name="clientContext"></param>
        /// <param name="pipelined"></param>
        public MemberAttributeOperatorValueCondition(string attributeName, ADM_COMPARISONOPERATOR_ENUM comparisonOperator, IADsPropertyValue attributeValue, bool caseSensitive, ClientContext clientContext, bool pipelined)
            : base(attributeName, comparisonOperator, attributeValue, caseSensitive, clientContext, pipelined)
        {
        }

        /// <summary>
        /// Get what the condition checks
        /// </summary>
        public override string WhatIsChecked
        {
            get
            {
                return Daldalio.Adaxes.Resources.ConditionNameTemplates.MemberAttributeOperatorValueConditionWhatIsChecked;
            }
        }

        /// <summary>
        /// Get the description of the condition
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public override string GetDescription(string objectName)
        {
            // objectName is not used: the text always speaks of the member's attribute, so callers
            // get the same result for any name.
            return this.GetDescriptionImpl(false);
        }

        /// <summary>
        /// Get the description of the condition
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public override string GetDescriptionXml(string objectName)
        {
            return this.GetDescriptionImpl(true);
        }
        
        /// <summary>
        /// Check if a target object conforms to the condition
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public override bool Test(ICommand command)
        {
            // A null command throws through the helper, and a null target object throws
            // ArgumentException naming the concrete condition type, even though the compared value
            // comes from the member rather than the target.
            ExceptionHelper.ThrowIfNull(command, "command");

            if (command.TargetObject == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.Strings.ErrorTestConditionTargetObjectIsNullTemplate, this.GetType().FullName));
            }

            // Key under which the action carries the member's DN.
            string groupActionKey = "member";

            object[] memberPropertyValues;
            // Zero values, or several (for example two DNs), make the check fail with false rather
            // than testing one of them; a failed lookup does the same.
            if (!TryGetPropertyValuesFromAction(command, groupActionKey, CreatePropertyValueRetrieverOptions.ActionOnlyPropertyValue, out memberPropertyValues)
                ||
                memberPropertyValues.Length != 1)
            {
                // The member's DN could not be obtained
                return false;
            }

            // The single value is cast to string as a DN; a value of another type would throw
            // InvalidCastException here.
            string memberDn = (string)memberPropertyValues[0];

            IAdmObject memberObject;
            try
            {
                // The path has no server part, and only AttributeName is requested. Any exception,
                // whether the object is missing or lacks the attribute, makes the condition false.
                memberObject = AdmObjectBinder.BindToObject(new AdsPath(null, memberDn), null, false, new string[] { AttributeName });
            }
            catch
            {
                // The object could not be retrieved or the property is not supported by this object
                return false;
            }

            object[] memberPropertyValue = null;
            // The success flag is not checked; the out value goes as is to the base comparison,
            // which then decides how absent values compare, for example under EMPTY.
            TryGetPropertyValuesFromTargetObject(memberObject, AttributeName, out memberPropertyValue);

            return Test(memberPropertyValue);
        }

        private string GetDescriptionImpl(bool forXml)
        {
            // EMPTY and NOTEMPTY take no operand, so their templates leave the value out; every
            // other operator shows it.
            bool addValue = !(this.ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_NOTEMPTY || this.ComparisonOperator == ADM_COMPARISONOPERATOR_ENUM.ADM_COMPARISONOPERATOR_EMPTY);

            string stringValue;
            IADsPropertyValue propertyValue = Value;
            // With no stored value the description uses an empty string for the operand.
            if (propertyValue != null)
            {
                ServiceSchemaPropertySyntaxDetector syntaxDetector = new ServiceSchemaPropertySyntaxDetector(Daldalio.Adaxes.Directory.Schema.ServiceDirectorySchemaProvider.Schema);
                // The raw value is extracted and formatted according to the attribute's syntax in
                // the service schema, so the text matches how that syntax is shown elsewhere.
                stringValue = PropertyValueFormatter.ConvertValueToString(this.AttributeName, AdsPropertyValue.ExtractValue(propertyValue, true), syntaxDetector);
            }
            else
            {
                stringValue = string.Empty;
            }

            // An empty display name selects the NoAttrName templates below.
            string fullAttributeName = PropertyNameHelper.GetDisplayName(AttributeName, null, ServiceContext.Instance, null);
            

            // The encoder exists only in XML mode; in text mode the Enclose helpers get null
            // together with forXml false.
            XmlEncoder xmlEncoder = forXml ? new XmlEncoder() : null;
            // Date attributes get date-specific operator wording.
            string operatorString = ConditionBase.ComparisonOperatorToString(ComparisonOperator, this.IsDateProperty());
            // The operator text can hold characters that are special in XML, so it is encoded as
            // element text.
            string comparisonOperatorStr = xmlEncoder != null ? xmlEncoder.XmlElementTextEncode(operatorString) : operatorString;
            string message;
            // Four templates: with or without attribute name, each with or without the value. For
            // NOTEMPTY on an attribute with a display name, the NoValue template gets only the
            // name and the operator.
            if (string.IsNullOrEmpty(fullAttributeName))
            {
                if (addValue)
                {
                    message = string.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.ConditionNameTemplates.MemberAttributeOperatorValueConditionDescriptionNoAttrNameTemplate,
                              comparisonOperatorStr,
                              FormattedMessageUtils.EnclosePropertyValue(stringValue, forXml, xmlEncoder));
                }
                else
                {
                    message = string.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.ConditionNameTemplates.MemberAttributeOperatorValueConditionDescriptionNoAttrNameNoValueTemplate,
                              comparisonOperatorStr);
                }
            }
            else 
	        {
                if (addValue)
                {
                    message = string.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.ConditionNameTemplates.MemberAttributeOperatorValueConditionDescriptionTemplate,
                              FormattedMessageUtils.EnclosePropertyName(fullAttributeName, forXml, xmlEncoder),
                              comparisonOperatorStr,
                              FormattedMessageUtils.EnclosePropertyValue(stringValue, forXml, xmlEncoder));
                }
                else
                {
                    message = string.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.ConditionNameTemplates.MemberAttributeOperatorValueConditionDescriptionNoValueTemplate,
                              FormattedMessageUtils.EnclosePropertyName(fullAttributeName, forXml, xmlEncoder),
                              comparisonOperatorStr);
                }
	        }
            
            // The encoder is closed only after every fragment has been encoded and before the
            // document is built.
            if (xmlEncoder != null)
            {
                xmlEncoder.Close();
            }

            // XML mode wraps the already encoded message in a formatted-message document; text
            // mode returns it unchanged.
            return forXml 
                ? Daldalio.Adaxes.Utils.FormattedMessageXml.BuildDocument(message) 
                : message;
        }
    }
}
