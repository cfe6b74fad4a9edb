/*
 * Maps a legacy group-selection element onto a web UI target-group-selection object. The selection
 * type goes through EnumsConverter, and the forced group and base container become object
 * references only when their DNs are non-empty. The legacy group scope and group type flag enums
 * are split into five separate search switches on the group filter settings. The filter settings
 * are read into a local variable, edited, and written back through the FilterSettings setter. The
 * Enabled flags are derived from values already written to the target, so their order matters.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home;
using Daldalio.Adaxes.Web.Migration.Utils;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
    internal class TargetGroupSelectionMigrator : MigratorBase
    {
        /// <summary>
        /// Destination object. It is checked for null in the constructor and used by every step of
        /// MigrateCore.
        /// </summary>
        private IAdmWebUITargetGroupSelection target;

        public TargetGroupSelectionMigrator(IAdmWebUITargetGroupSelection target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            // The cast throws InvalidCastException when source is not a GroupSelectionInfoElement.
            GroupSelectionInfoElement element = (GroupSelectionInfoElement)source;

            //Group selection
            using (new SectionMark("SelectionType"))
                this.target.SelectionType = EnumsConverter.ConvertGroupSelectionType(element.SelectionType);

            using (new SectionMark("SpecificGroup"))
            {
                // With no forced group DN, SpecificGroup is left as the target already had it.
                if (!string.IsNullOrEmpty(element.ForcedSelectedGroupDN))
                    this.target.SpecificGroup = (IAdmObjectReference)AdmObjectReferenceHelper.ConvertToObjectReference(element.ForcedSelectedGroupDN);
            }

            using (new SectionMark("MultipleSelectionEnabled"))
                this.target.MultipleSelectionEnabled = element.AllowMultipleSelection;

            // Search settings
            using (new SectionMark("BaseContainer"))
            {
                if (!string.IsNullOrEmpty(element.BaseContainerDN))
                    this.target.BaseContainer = (IAdmObjectReference)AdmObjectReferenceHelper.ConvertToObjectReference(element.BaseContainerDN);
            }

            // Follows the target's BaseContainer after the optional assignment above, not the
            // source DN directly.
            using (new SectionMark("BaseContainerEnabled"))
                this.target.BaseContainerEnabled = this.target.BaseContainer != null;

            using (new SectionMark("FilterSettings"))
            {
                // The settings are edited through this local variable and assigned back to the
                // target at the end of the block. Removing that assignment would leave these edits
                // depending on the getter returning a live object.
                IAdmWebUIGroupFilterSettings filterSettings = this.target.FilterSettings;

                // Each switch tests one bit of the flag enum. For example, GroupScope
                // Local|Universal sets the local and universal switches to true and the global
                // switch to false.
                using (new SectionMark("SearchForLocalGroupsEnabled"))
                    filterSettings.SearchForLocalGroupsEnabled = element.GroupScope.HasFlag(SearchGroupScopes.Local);

                using (new SectionMark("SearchForGlobalGroupsEnabled"))
                    filterSettings.SearchForGlobalGroupsEnabled = element.GroupScope.HasFlag(SearchGroupScopes.Global);

                using (new SectionMark("SearchForUniversalGroupsEnabled"))
                    filterSettings.SearchForUniversalGroupsEnabled = element.GroupScope.HasFlag(SearchGroupScopes.Universal);

                using (new SectionMark("SearchForSecurityGroupsEnabled"))
                    filterSettings.SearchForSecurityGroupsEnabled = element.GroupType.HasFlag(SearchGroupTypes.Security);

                using (new SectionMark("SearchForDistributionGroupsEnabled"))
                    filterSettings.SearchForDistributionGroupsEnabled = element.GroupType.HasFlag(SearchGroupTypes.Distribution);

                // True when at least one of the five switches above is on. A source with no scope
                // bits and no type bits gives false, and the type filter stays off.
                using (new SectionMark("GroupTypeFilterEnabled"))
                    filterSettings.GroupTypeFilterEnabled =
                        filterSettings.SearchForLocalGroupsEnabled ||
                        filterSettings.SearchForGlobalGroupsEnabled ||
                        filterSettings.SearchForUniversalGroupsEnabled ||
                        filterSettings.SearchForSecurityGroupsEnabled ||
                        filterSettings.SearchForDistributionGroupsEnabled;

                using (new SectionMark("LdapFilter"))
                    filterSettings.LdapFilter = element.LdapFilter;

                // Derived from the filter text just written, so an empty legacy filter disables
                // it.
                using (new SectionMark("LdapFilterEnabled"))
                    filterSettings.LdapFilterEnabled = !string.IsNullOrEmpty(filterSettings.LdapFilter);

                // Writes back the edited settings.
                this.target.FilterSettings = filterSettings;
            }

            using (new SectionMark("AutoStartSearchEnabled"))
                this.target.AutoStartSearchEnabled = element.AutoStartSearch;
        }

        /// <summary>
        /// Nothing is reset here. Properties that MigrateCore skips keep their existing target
        /// values.
        /// </summary>
        protected override void SetDefaultsCore()
        {
        }
    }
}
