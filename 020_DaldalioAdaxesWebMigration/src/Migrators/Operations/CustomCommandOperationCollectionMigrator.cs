/*
 * Builds the custom-command operation list from the legacy directory grid view. For each grid
 * operation whose name starts with "custom:", it creates a new operation from the target
 * collection, fills it with a CustomCommandOperationMigrator, and adds it. Grid operations with
 * other names are skipped, and a missing grid view adds nothing.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using System;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Operations
{
    internal class CustomCommandOperationCollectionMigrator : MigratorBase
    {
        private IAdmWebUICustomCommandOperationCollection target;

        public CustomCommandOperationCollectionMigrator(IAdmWebUICustomCommandOperationCollection target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            var webInterface = (WebInterfaceSection)source;

            if (webInterface.DirectoryGridView != null)
            {
                // Operations are visited in collection order, so the added operations keep the
                // legacy order.
                foreach (DirectoryGridViewOperationElement operationInfoElement in webInterface.DirectoryGridView.Operations)
                {
                    if (operationInfoElement.OperationName.StartsWith("custom:"))
                    {
                        using (new SectionMark(string.Format("CustomOperation {0}", operationInfoElement.OperationName)))
                        {
                            // The operation is created, fully migrated, then added, so the
                            // collection only ever receives populated operations.
                            IAdmWebUICustomCommandOperation operation = target.Create();

                            CustomCommandOperationMigrator operationMigrator =
                               new CustomCommandOperationMigrator(operation, operationInfoElement.OperationName);
                            // Receives the whole web interface section, not the grid element. The
                            // operation name passed to the constructor ties the migrator to this
                            // entry.
                            operationMigrator.Migrate(webInterface);

                            target.Add(operation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties the collection.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            target.Clear();
        }
    }
}
