/*
 * Returns the password self-service enrollment parameters of a bound directory object for one
 * chosen policy type. The policy type is the action's only state of its own. It is set through
 * PolicyType or read from the required "policyType" integer attribute, and it is written back as
 * that attribute before the base content. ExecuteAction checks that the target is bound and
 * implements IAdmPasswordSelfServiceOps, then returns that interface's result unchanged. The
 * operation type string is used both in IsOperationOfType and in BuildOperationTypes, so the two
 * must stay equal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class GetPasswordSelfServiceEnrollmentParametersAction
        : ActionBase, IAdmGetPasswordSelfServiceEnrollmentParametersAction
    {
        public GetPasswordSelfServiceEnrollmentParametersAction()
        {
        }

        public GetPasswordSelfServiceEnrollmentParametersAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        #region "Public Members"

        /// <summary>
        /// The policy type passed to GetEnrollmentParameters; it round-trips through the
        /// "policyType" XML attribute as its integer value.
        /// </summary>
        public ADM_PSSPOLICYTYPE_ENUM PolicyType
        {
            get { return policyType; }
            set { policyType = value; }
        }

        #endregion

        #region "Action Overrides Members"

        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // Only this exact type matches, case-insensitively. There is no fallback to the base
            // check, so the action is never reported as any other operation type.
            return StringComparer.OrdinalIgnoreCase.Equals("get pwd self-service params", typeArg);
        }

        #endregion

        #region "ActionBase Overrides Members"

        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            // The base is not called, so this type is the only entry the action contributes.
            operationTypes.Add("get pwd self-service params");
        }

        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            CheckTargetObject(targetObject, mustBeBound: true);

            var passwordSelfServiceOps = targetObject as IAdmPasswordSelfServiceOps;
            if (passwordSelfServiceOps == null)
            {
                throw new InvalidCastException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorObjectNotImplementInterfaceTemplate,
                        typeof(IAdmPasswordSelfServiceOps).FullName));
            }

            // Whatever GetEnrollmentParameters returns for the current policy type is handed back
            // as the action result without wrapping.
            return passwordSelfServiceOps.GetEnrollmentParameters(policyType);
        }

        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // The attribute is written before base.WriteXml. XmlWriter only accepts attributes on
            // the current element before any child content, so writing it after the base had
            // emitted elements would fail.
            XmlSerializationHelper.WriteIntAttribute(
                writer,
                attrPolicyType,
                ns: null,
                value: (int)policyType);

            base.WriteXml(writer);
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            context.ResultBuilder.SetPrimaryItem(
                string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.GetEnrollmentParamsPresentCapitalizedTemplate,
                    context.GetTargetObjectDisplayName()));
        }

        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);

            string policyTypeAttrName = attrPolicyType;
            // throwIfNotFound makes the attribute mandatory, so XML without "policyType" cannot be
            // read into this action.
            int policyTypeAttrValueInt = XmlSerializationHelper.ReadIntAttribute(reader, policyTypeAttrName, ns: null, throwIfNotFound: true);
            // An integer that is not defined in ADM_PSSPOLICYTYPE_ENUM throws here, instead of
            // being cast into an undefined enum value.
            ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_PSSPOLICYTYPE_ENUM), policyTypeAttrValueInt);
            policyType = (ADM_PSSPOLICYTYPE_ENUM)policyTypeAttrValueInt;
        }

        #endregion

        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return xsdTypeQualifiedName;
        }

        #region "Private Members"

        private const string currentVersion = "1.0";
        private const string xsdType = "GetPasswordSelfServiceEnrollmentParametersAction";
        private const string attrPolicyType = "policyType";

        private static readonly XmlQualifiedName xsdTypeQualifiedName =
            new XmlQualifiedName(xsdType, AdaxesConstants.ADAXES_XML_NAMESPACE);

        /// <summary>
        /// Holds the enum's zero value until it is set through PolicyType or read from XML.
        /// </summary>
        private ADM_PSSPOLICYTYPE_ENUM policyType;

        #endregion
    }
}
