/*
 * Migrates whether the view operation is shown for organizational units and domains, turning
 * legacy operation settings into object-type visibility customizations. MigrateCore takes the
 * global additional operations and the object type elements from the legacy WebInterfaceSection.
 * It then passes two fixed pairs to ShouldBeVisibleFor: organizationalUnit with
 * viewOrganizationUnitInfo, and domainDns with viewDomainInfo. Each pair judged not visible
 * becomes a DefaultNotVisible customization. SetDefaultsCore resets the operation and marks it
 * persisted when it works as IAdmWebUIOperation2.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Operations
{
    internal class ViewOperationMigrator : MigratorBase
    {
        private IAdmWebUIOperation target;

        public ViewOperationMigrator(IAdmWebUIOperation target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            WebInterfaceSection webInterfaceSection = (WebInterfaceSection)source;
            DirectoryObjectAdditionalOperationElementCollection generalOpsEl = webInterfaceSection.ManageActiveDirectorySettings.Operations.AdditionalOperations;
            DirectoryObjectTypeElementCollection objectTypesEl = webInterfaceSection.ManageActiveDirectorySettings.ObjectTypes;
            // Collects only the types that must be hidden; types that stay visible get no entry.
            List<IAdmWebUIOperationVisibilityObjectTypeCustomization> changedVisibilities = new List<IAdmWebUIOperationVisibilityObjectTypeCustomization>();

            using (new SectionMark(nameof(target.ObjectTypeVisibilityCustomizations)))
            {
                if (!ShouldBeVisibleFor("organizationalUnit", "viewOrganizationUnitInfo", generalOpsEl, objectTypesEl))
                {
                    var visibility = new AdmWebUIOperationVisibilityObjectTypeCustomization("organizationalUnit", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.admWebUIOperationDisplayModeDefaultNotVisible);
                    changedVisibilities.Add(visibility);
                }

                if (!ShouldBeVisibleFor("domainDns", "viewDomainInfo", generalOpsEl, objectTypesEl))
                {
                    var visibility = new AdmWebUIOperationVisibilityObjectTypeCustomization("domainDns", ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.admWebUIOperationDisplayModeDefaultNotVisible);
                    changedVisibilities.Add(visibility);
                }

                // When no type is hidden, the property is not assigned, so the value it already
                // holds stays.
                if (changedVisibilities.Count != 0)
                {
                    target.ObjectTypeVisibilityCustomizations = changedVisibilities.ToArray();
                }
            }
        }

        protected override void SetDefaultsCore()
        {
            target.Enabled = true;
            target.GroupIndex = -1;
            target.OrderPriority = -1;
            target.GridViewVisibilityCustomizations = null;
            target.ObjectTypeVisibilityCustomizations = null;

            // If the probe call throws, the object is treated as lacking IAdmWebUIOperation2, so
            // IsPersisted is set only when the cast succeeds and the probe returns normally.
            IAdmWebUIOperation2 operation2 = target as IAdmWebUIOperation2;

            if (operation2 != null)
            {
                try
                {
                    operation2.PingIAdmWebUIOperation2();
                }
                catch (Exception)
                {
                    operation2 = null;
                }
            }

            if (operation2 != null)
            {
                operation2.IsPersisted = true;
            }
        }

        /// <summary>
        /// Returns true unless an explicit Enabled = false turns the operation off, either in the
        /// global additional operations or in those of the exact object type element; a null
        /// Enabled changes nothing. The per-type entry is checked only if the global one has not
        /// already disabled the operation, so a per-type true cannot override a global false. A
        /// disabled operation still counts as visible when the type element has details-view
        /// sections. For example, with global viewDomainInfo false, two domainDns sections give
        /// true, and no domainDns element gives false.
        /// </summary>
        private bool ShouldBeVisibleFor(string objectType, string operationName, DirectoryObjectAdditionalOperationElementCollection generalOpsEl, DirectoryObjectTypeElementCollection objectTypesEl)
        {
            DirectoryObjectOperationElement opel = generalOpsEl.GetOperation(operationName);
            DirectoryObjectTypeElement objTypeEl = objectTypesEl.GetExactObjectTypeElement(objectType);
            bool should = true;

            if (opel != null)
            {
                if (opel.Enabled.HasValue)
                {
                    if (!opel.Enabled.Value)
                    {
                        should = false;
                    }
                }
            }

            if (should && objTypeEl != null)
            {
                DirectoryObjectOperationElement objOpel = objTypeEl.Operations.AdditionalOperations.GetOperation(operationName);

                if (objOpel != null)
                {
                    if (objOpel.Enabled.HasValue)
                    {
                        if (!objOpel.Enabled.Value)
                        {
                            should = false;
                        }
                    }
                }
            }

            if (should)
            {
                return true;
            }

            // This line is reached only when the operation is disabled; a missing object type
            // element gives false.
            return objTypeEl != null && objTypeEl.ObjectViewer.DetailsView.Sections.Count != 0;
        }
    }
}
