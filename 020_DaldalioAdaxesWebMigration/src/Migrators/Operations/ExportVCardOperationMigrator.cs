/*
 * Migrates the vCard export operation. It runs the base operation migration, then disables the
 * operation when the configuration name is not a self-service configuration. Self-service
 * configurations keep whatever Enabled value the base migration set.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Utils;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.Configuration;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Operations
{
    [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
    internal class ExportVCardOperationMigrator : OperationMigrator
    {
        private IAdmWebUIOperation target;
        /// <summary>
        /// Name of the configuration being migrated, used only for the self-service check.
        /// </summary>
        private string configurationName;

        public ExportVCardOperationMigrator(string configurationName, IAdmWebUIOperation target, string operationName)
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

            // Runs after the base migration, so for non-self-service configurations Enabled always
            // ends up false.
            if (!AppConfigSection.IsSelfServiceConfig(this.configurationName))
                this.target.Enabled = false;
        }
    }
}
