/*
 * Defines a pipeline action that replaces the credential of a Microsoft 365 tenant object through
 * IAdmM365Tenant.SetCredentials. The credential must be supplied with SetCredential before
 * ExecuteAction runs. Without it, execution throws InvalidOperationException and the description
 * falls back to a not-available text. The description shows the tenant's display name with either
 * the username or the application ID, depending on the credential type. The action cannot be
 * serialized, because ReadXml and WriteXml both throw NotSupportedException.
 */
namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;
    using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;

    public class SetM365TenantCredentialAction : ActionBase
    {
        /// <summary>
        /// Set only through SetCredential, which rejects null; stays null until then.
        /// </summary>
        private IAdmM365TenantCredential credential;

        private const string currentVersion = "1.0";
        /// <summary>
        /// The XSD type name differs from the class name; it is what XsdTypeQualifiedName reports.
        /// </summary>
        private const string xsdType = "SetCredentialAction";

        public SetM365TenantCredentialAction()
        { }

        public SetM365TenantCredentialAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        { }

        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace); }
        }

        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        /// <summary>
        /// Case-insensitive match against the same literal BuildOperationTypes adds; the target is
        /// not consulted.
        /// </summary>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(
                "set credential",
                typeArg);
        }

        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            operationTypes.Add(
                "set credential");
        }

        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            // Checked before the target validation, so a missing credential fails with
            // InvalidOperationException whatever the target is.
            if (credential == null)
            {
                throw new InvalidOperationException();
            }

            CheckTargetObject(targetObject, true);

            var logDatabaseTarget = targetObject as IAdmM365Tenant;

            if (logDatabaseTarget == null)
            {
                throw new System.InvalidCastException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                    typeof(IAdmM365Tenant)));
            }

            logDatabaseTarget.SetCredentials(credential, false);

            return null;
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            if (credential == null)
            {
                context.ResultBuilder.SetPrimaryItem(Strings.NotAvailable, null);
                return;
            }

            var targetObjectDisplayName = context.GetTargetObjectDisplayName();

            string primaryItemText;
            // The cast in each case depends on CredentialType agreeing with the object's actual
            // interface; a mismatch would throw InvalidCastException. Other credential types show
            // the not-available text.
            switch (credential.CredentialType)
            {
                case ADM_M365TENANT_CREDTYPE_ENUM.ADM_M365TENANT_CREDTYPE_USERNAMEPWD:
                    var usernameCredential = (IAdmM365UsernamePwdTenantCredential)credential;
                    var username = context.Formatter.EnclosePropertyValue(usernameCredential.Username);
                    primaryItemText = string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.SetO365CredUsernamePresentCapitalized,
                        targetObjectDisplayName,
                        username);
                    break;
                case ADM_M365TENANT_CREDTYPE_ENUM.ADM_M365TENANT_CREDTYPE_APPSECRET:
                    var appCredential = (IAdmM365AppSecretTenantCredential)credential;
                    var appId = context.Formatter.EnclosePropertyValue(appCredential.AppId);
                    primaryItemText = string.Format(
                        CultureInfo.CurrentCulture,
                        ActionNameTemplates.SetO365CredAppPresentCapitalized,
                        targetObjectDisplayName,
                        appId);
                    break;
                // Returns early because primaryItemText is unassigned on this path.
                default:
                    context.ResultBuilder.SetPrimaryItem(Strings.NotAvailable, null);
                    return;
            }

            context.ResultBuilder.SetPrimaryItem(primaryItemText, null);
        }

        /// <summary>
        /// Serialization is unsupported in both directions, so this action cannot be stored or
        /// loaded as XML.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        public override void WriteXml(XmlWriter writer)
        {
            throw new NotSupportedException();
        }

        public void SetCredential(IAdmM365TenantCredential credentialArg)
        {
            // Throws ArgumentNullException on null and leaves any previously set credential in
            // place.
            credential = credentialArg ?? throw new ArgumentNullException("credentialArg");
        }
    }
}
