/*
 * Migrates the change-password operation. It runs the base operation migration, then copies the
 * legacy change-password custom message when the section has password management settings with
 * such a message. Finally, it disables the operation unless the configuration name is a
 * self-service configuration. The defaults clear the custom message text and turn the message off.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Utils;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.Configuration;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Operations
{
    [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
    internal class ChangePasswordOperationMigrator : OperationMigrator
    {
        private IAdmWebUIChangePasswordOperation target;
        /// <summary>
        /// Name of the configuration being migrated. It is not checked for null and is only passed
        /// to AppConfigSection.IsSelfServiceConfig.
        /// </summary>
        private string configurationName;

        public ChangePasswordOperationMigrator(string configurationName, IAdmWebUIChangePasswordOperation target, string operationName)
                    : base(target, operationName)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            this.target = target;
            this.configurationName = configurationName;
        }

        protected override void MigrateCore(object source)
        {
            WebInterfaceSection webInterface = (WebInterfaceSection)source;

            base.MigrateCore(webInterface);

            // Both levels must be non-null before the message is read. Otherwise CustomMessage
            // keeps its current values.
            if (webInterface.PasswordManagementSettings != null
                && webInterface.PasswordManagementSettings.ChangePasswordCustomMessage != null)
            {
                TextElement element
                    = webInterface.PasswordManagementSettings.ChangePasswordCustomMessage;

                using (new SectionMark("CustomMessage"))
                {
                    IAdmWebUICustomMessage customMessage = this.target.CustomMessage;

                    // The message is enabled only when its text is non-empty.
                    using (new SectionMark("Enabled"))
                        customMessage.Enabled = !string.IsNullOrEmpty(element.Text);

                    using (new SectionMark("Text"))
                        customMessage.Text = element.Text;

                    // Assigns the edited message back through the setter.
                    this.target.CustomMessage = customMessage;
                }
            }

            // Runs last, so for non-self-service configurations it overrides any Enabled value set
            // earlier in this method or by the base migration. The cast exposes Enabled through
            // the IAdmWebUIOperation interface.
            if (!AppConfigSection.IsSelfServiceConfig(this.configurationName))
                ((IAdmWebUIOperation)this.target).Enabled = false;
        }
        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();

            // Read, cleared and written back, the same pattern used in MigrateCore.
            IAdmWebUICustomMessage customMessage = this.target.CustomMessage;
            customMessage.Text = string.Empty;
            customMessage.Enabled = false;
            this.target.CustomMessage = customMessage;
        }
    }
}
