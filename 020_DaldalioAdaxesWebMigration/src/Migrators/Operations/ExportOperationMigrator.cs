/*
 * Migrates an export operation. It runs the base operation migration, then always clears the
 * object-type visibility customizations. The grid-view visibility customizations are cleared only
 * when the operation ended up disabled.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using System;
using System.Web.Configuration;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Operations
{
    internal class ExportOperationMigrator : OperationMigrator
    {
        private IAdmWebUIOperation target;

        public ExportOperationMigrator(IAdmWebUIOperation target, string operationName)
            : base(target, operationName)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            // The cast throws InvalidCastException when source is not a WebInterfaceSection.
            WebInterfaceSection directoryGridView = (WebInterfaceSection)source;

            base.MigrateCore(directoryGridView);

            // Cleared on every run, after the base migration.
            target.ObjectTypeVisibilityCustomizations = null;

            // Depends on the Enabled value left by the base migration.
            if (!target.Enabled)
            {
                target.GridViewVisibilityCustomizations = null;
            }
        }
    }
}
