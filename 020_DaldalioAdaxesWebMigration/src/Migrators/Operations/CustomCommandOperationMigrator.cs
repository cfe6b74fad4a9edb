/*
 * Migrates one custom-command operation. It runs the OperationMigrator base migration for the
 * given operation name, then takes the command id from that name by removing the "custom:" prefix.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using System;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Operations
{
    internal class CustomCommandOperationMigrator : OperationMigrator
    {
        private IAdmWebUICustomCommandOperation target;

        public CustomCommandOperationMigrator(IAdmWebUICustomCommandOperation target, string operationName)
            : base(target, operationName)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            WebInterfaceSection directoryGridView = (WebInterfaceSection)source;

            base.MigrateCore(directoryGridView);

            // Replace removes every "custom:" occurrence. For example, "custom:abc" becomes "abc".
            using (new SectionMark("CustomCommandId"))
                this.target.CustomCommandId = operationInfo.OperationName.Replace("custom:", "");
        }
        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();
            // Set after the base defaults.
            this.target.CustomCommandId = "00000000-0000-0000-0000-000000000000";
        }
    }
}
