/*
 * Maps a legacy target-object selection element onto a web UI target-object selection. It covers
 * the selection type, an optional specific object, multiple selection, the base container, the
 * allowed object types, the LDAP filter and auto-start search. Each Enabled flag is computed from
 * what was just written to the target, so value steps must come before their flags.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home;
using Daldalio.Adaxes.Web.Migration.Utils;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
    internal class TargetObjectSelectionMigrator : MigratorBase
    {
        private IAdmWebUITargetObjectSelection target;

        public TargetObjectSelectionMigrator(IAdmWebUITargetObjectSelection target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            // The cast throws InvalidCastException for any other element type.
            TargetObjectSelectionInfoElement element = (TargetObjectSelectionInfoElement)source;

            //Object selection
            using (new SectionMark("SelectionType"))
                this.target.SelectionType = EnumsConverter.ConvertTargetObjectSelectionType(element.SelectionType);

            using (new SectionMark("SpecificObject"))
            {
                // An empty DN leaves SpecificObject unchanged.
                if (!string.IsNullOrEmpty(element.SelectSpecificObjectDN))
                    this.target.SpecificObject = (IAdmObjectReference)AdmObjectReferenceHelper.ConvertToObjectReference(element.SelectSpecificObjectDN);
            }

            using (new SectionMark("MultipleSelectionEnabled"))
                this.target.MultipleSelectionEnabled = element.AllowMultipleSelection;

            // Search settings
            using (new SectionMark("BaseContainer"))
            {
                if (!string.IsNullOrEmpty(element.BaseContainerDN))
                    this.target.BaseContainer = (IAdmObjectReference)AdmObjectReferenceHelper.ConvertToObjectReference(element.BaseContainerDN);
            }

            // Based on the target after the optional assignment, so a DN left empty keeps whatever
            // base container the target already had.
            using (new SectionMark("BaseContainerEnabled"))
                this.target.BaseContainerEnabled =
                    this.target.BaseContainer != null;

            // When the legacy list is null, the target keeps its existing AllowedObjectTypes
            // array.
            if (element.AllowedObjectTypes != null)
            {
                using (new SectionMark("AllowedObjectTypes"))
                {
                    // Copies the legacy collection into a new array sized to its Count, so three
                    // legacy entries give a three-element array in the same order.
                    string[] allowedObjectTypes = new string[element.AllowedObjectTypes.Count];
                    element.AllowedObjectTypes.CopyTo(allowedObjectTypes, 0);
                    this.target.AllowedObjectTypes = allowedObjectTypes;
                }
            }

            // Checks the target's array, not the source. An empty legacy list (Count 0) turns the
            // flag off.
            using (new SectionMark("AllowedObjectTypesEnabled"))
                this.target.AllowedObjectTypesEnabled =
                    this.target.AllowedObjectTypes.Length != 0;

            using (new SectionMark("LdapFilter"))
                this.target.LdapFilter = element.LdapFilter;

            // Enabled only when the filter text just written is non-empty.
            using (new SectionMark("LdapFilterEnabled"))
                this.target.LdapFilterEnabled =
                    !string.IsNullOrEmpty(this.target.LdapFilter);

            using (new SectionMark("AutoStartSearchEnabled"))
                this.target.AutoStartSearchEnabled = element.AutoStartSearch;
        }

        /// <summary>
        /// No defaults are applied for this selection.
        /// </summary>
        protected override void SetDefaultsCore()
        {
        }
    }
}
