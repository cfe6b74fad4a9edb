/*
 * Copies a legacy container-selection element onto a web UI target-container-selection object, one
 * property at a time, each step wrapped in a SectionMark named after the target property it sets.
 * The root container, default container and LDAP filter each have an Enabled flag. Those flags are
 * not read from the source. They are computed from the value that was just written to the target,
 * so each value step must run before its matching Enabled step.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home;
using Daldalio.Adaxes.Web.Migration.Utils;
using System;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    internal class TargetContainerSelectionMigrator : MigratorBase
    {
        /// <summary>
        /// Object that receives the migrated settings. It is checked for null and set once in the
        /// constructor.
        /// </summary>
        private IAdmWebUITargetContainerSelection target;

        public TargetContainerSelectionMigrator(IAdmWebUITargetContainerSelection target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            // The cast throws InvalidCastException if source is any other element type.
            ContainerSelectionElement element = (ContainerSelectionElement)source;

            //Root container selection
            using (new SectionMark("RootContainer"))
            {
                // A null or empty DN skips the assignment, so RootContainer keeps whatever the
                // target already held, and RootContainerEnabled below follows that value.
                if (!string.IsNullOrEmpty(element.RootContainerDN))
                    this.target.RootContainer = (IAdmObjectReference)AdmObjectReferenceHelper.ConvertToObjectReference(element.RootContainerDN);
            }

            using (new SectionMark("RootContainerEnabled"))
                this.target.RootContainerEnabled = this.target.RootContainer != null;

            // The flag is inverted: a source that allows the root container to be selected turns
            // the exclusion off.
            using (new SectionMark("ExcludeRootContainerSelectionEnabled"))
                this.target.ExcludeRootContainerSelectionEnabled = !element.CanRootContainerBeSelected;

            using (new SectionMark("DefaultContainerForceUseEnabled"))
                this.target.DefaultContainerForceUseEnabled = element.ForceUseDefaultContainer;

            using (new SectionMark("DefaultContainer"))
            {
                if (!string.IsNullOrEmpty(element.DefaultContainerDN))
                    this.target.DefaultContainer = (IAdmObjectReference)AdmObjectReferenceHelper.ConvertToObjectReference(element.DefaultContainerDN);
            }

            using (new SectionMark("DefaultContainerEnabled"))
                this.target.DefaultContainerEnabled = this.target.DefaultContainer != null;

            using (new SectionMark("SelectOnlyOrganizationalUnitsEnabled"))
                this.target.SelectOnlyOrganizationalUnitsEnabled = element.SelectOrganizationalUnitsOnly;

            using (new SectionMark("LdapFilter"))
                this.target.LdapFilter = element.LdapFilter;

            // Reads back the filter just assigned, so a null or empty legacy filter gives false.
            using (new SectionMark("LdapFilterEnabled"))
                this.target.LdapFilterEnabled = !string.IsNullOrEmpty(this.target.LdapFilter);

            using (new SectionMark("AutoStartSearchEnabled"))
                this.target.AutoStartSearchEnabled = element.AutoStartSearch;
        }

        /// <summary>
        /// No defaults are applied, so unset properties keep the target's current values.
        /// </summary>
        protected override void SetDefaultsCore()
        {
        }
    }
}
