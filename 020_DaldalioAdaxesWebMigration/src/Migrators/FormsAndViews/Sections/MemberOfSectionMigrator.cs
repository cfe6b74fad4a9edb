/*
 * Migrates a member-of section. After the shared header, the legacy editing switch and group
 * filters are written into the section's ManageMemberOfSettings and its nested FilterSettings.
 * Each nested object is read, changed and then assigned back, and the filter settings go back to
 * the manager settings before those go back to the section. SetDefaultsCore turns on adding,
 * removing and auto-start search, sets the indirect membership options to false and switches every
 * group filter off.
 */
using System;
using sami = Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using sami1 = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using som = Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using som1 = Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections
{
    internal class MemberOfSectionMigrator : DirectoryObjectViewSectionMigrator
    {
        readonly sami.Sections.IAdmWebUIMemberOfSection target;
        public MemberOfSectionMigrator(sami.Sections.IAdmWebUIMemberOfSection target) : base(target)
        {
            if (target is null)
                throw new ArgumentNullException(nameof(target));

            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            var sourceSection = (som1.DirectoryObjectMemberOfSectionElement)source;

            base.MigrateCore(source);

            using (var mark = new SectionMark("ManageMemberOfSettings"))
            {
                // The manager settings are read once, changed and assigned back at the end of this
                // block, so the changes reach the section even if the getter returns a separate
                // object.
                var managerSettings = target.ManageMemberOfSettings;

                using (var mark1 = new SectionMark("IsAddGroupEnabled"))
                {
                    // A single legacy AllowEditing flag drives both adding and removing groups.
                    // MigrateCore leaves AddGroupAutoStartSearchEnabled and
                    // IndirectMembershipOptions untouched.
                    managerSettings.IsAddGroupEnabled = sourceSection.AllowEditing;
                }
                using (var mark2 = new SectionMark("IsRemoveGroupEnabled"))
                {
                    managerSettings.IsRemoveGroupEnabled = sourceSection.AllowEditing;
                }

                SectionMark.Reset();

                var filterSettings = managerSettings.FilterSettings;

                using (var mark1 = new SectionMark("GroupTypeFilterEnabled"))
                {
                    // The legacy FilterSelection flags feed two switches: Selected turns on the
                    // group type filter here, and Ldap turns on the LDAP filter further down.
                    filterSettings.GroupTypeFilterEnabled = sourceSection.FilterSelection.HasFlag(som1.MemberFilterSelection.Selected);
                }
                using (var mark2 = new SectionMark("SearchForLocalGroupsEnabled"))
                {
                    // Each scope bit maps to one search switch. For example, a GroupScope of
                    // Global and Universal yields local false, global true and universal true.
                    filterSettings.SearchForLocalGroupsEnabled = sourceSection.GroupScope.HasFlag(som.SearchGroupScopes.Local);
                }
                using (var mark2 = new SectionMark("SearchForGlobalGroupsEnabled"))
                {
                    filterSettings.SearchForGlobalGroupsEnabled = sourceSection.GroupScope.HasFlag(som.SearchGroupScopes.Global);
                }
                using (var mark2 = new SectionMark("SearchForUniversalGroupsEnabled"))
                {
                    filterSettings.SearchForUniversalGroupsEnabled = sourceSection.GroupScope.HasFlag(som.SearchGroupScopes.Universal);
                }
                using (var mark1 = new SectionMark("SearchForSecurityGroupsEnabled"))
                {
                    // Group type bits map the same way to the security and distribution switches.
                    filterSettings.SearchForSecurityGroupsEnabled = sourceSection.GroupType.HasFlag(som.SearchGroupTypes.Security);
                }
                using (var mark2 = new SectionMark("SearchForDistributionGroupsEnabled"))
                {
                    filterSettings.SearchForDistributionGroupsEnabled = sourceSection.GroupType.HasFlag(som.SearchGroupTypes.Distribution);
                }
                using (var mark1 = new SectionMark("LdapFilterEnabled"))
                {
                    filterSettings.LdapFilterEnabled = sourceSection.FilterSelection.HasFlag(som1.MemberFilterSelection.Ldap);
                }
                using (var mark2 = new SectionMark("LdapFilter"))
                {
                    // The LDAP filter text is copied even when the Ldap flag is not set, so a
                    // disabled filter still carries its text.
                    filterSettings.LdapFilter = sourceSection.LdapFilter;
                }

                SectionMark.Reset();
                // The inner settings are written first and the outer settings second: assigning
                // FilterSettings before ManageMemberOfSettings is what carries the filter changes
                // into the section.
                managerSettings.FilterSettings = filterSettings;
                target.ManageMemberOfSettings = managerSettings;
            }
        }

        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();

            using (var mark = new SectionMark("ManageMemberOfSettings"))
            {
                // The defaults start from the section's current manager settings object and
                // overwrite each value listed below.
                var managerSettings = target.ManageMemberOfSettings;

                using (var mark1 = new SectionMark("IsAddGroupEnabled"))
                {
                    managerSettings.IsAddGroupEnabled = true;
                }
                using (var mark1 = new SectionMark("AddGroupAutoStartSearchEnabled"))
                {
                    managerSettings.AddGroupAutoStartSearchEnabled = true;
                }
                using (var mark2 = new SectionMark("IsRemoveGroupEnabled"))
                {
                    managerSettings.IsRemoveGroupEnabled = true;
                }
                using (var mark1 = new SectionMark("IndirectMembershipOptions"))
                {
                    // The indirect membership options form another nested object, which is changed
                    // and assigned back to the manager settings before the filter settings are
                    // handled. All three of its flags default to false.
                    var indirectMembershipOptions = managerSettings.IndirectMembershipOptions;

                    using (var mark2 = new SectionMark("DefaultValue"))
                    {
                        indirectMembershipOptions.DefaultValue = false;
                    }
                    using (var mark2 = new SectionMark("IsHidden"))
                    {
                        indirectMembershipOptions.IsHidden = false;
                    }
                    using (var mark2 = new SectionMark("IsReadOnly"))
                    {
                        indirectMembershipOptions.IsReadOnly = false;
                    }

                    managerSettings.IndirectMembershipOptions = indirectMembershipOptions;
                }

                SectionMark.Reset();

                // Every group filter switch defaults to off and the LDAP filter text to null, so a
                // defaulted section starts with all group filters disabled.
                sami1.IAdmWebUIGroupFilterSettings filterSettings = managerSettings.FilterSettings;

                using (var mark1 = new SectionMark("GroupTypeFilterEnabled"))
                {
                    filterSettings.GroupTypeFilterEnabled = false;
                }
                using (var mark2 = new SectionMark("SearchForLocalGroupsEnabled"))
                {
                    filterSettings.SearchForLocalGroupsEnabled = false;
                }
                using (var mark2 = new SectionMark("SearchForGlobalGroupsEnabled"))
                {
                    filterSettings.SearchForGlobalGroupsEnabled = false;
                }
                using (var mark2 = new SectionMark("SearchForUniversalGroupsEnabled"))
                {
                    filterSettings.SearchForUniversalGroupsEnabled = false;
                }
                using (var mark1 = new SectionMark("SearchForSecurityGroupsEnabled"))
                {
                    filterSettings.SearchForSecurityGroupsEnabled = false;
                }
                using (var mark2 = new SectionMark("SearchForDistributionGroupsEnabled"))
                {
                    filterSettings.SearchForDistributionGroupsEnabled = false;
                }
                using (var mark1 = new SectionMark("LdapFilterEnabled"))
                {
                    filterSettings.LdapFilterEnabled = false;
                }
                using (var mark2 = new SectionMark("LdapFilter"))
                {
                    filterSettings.LdapFilter = null;
                }

                SectionMark.Reset();
                // Follows the same inner-then-outer write-back order as MigrateCore.
                managerSettings.FilterSettings = filterSettings;
                target.ManageMemberOfSettings = managerSettings;
            }
        }
    }
}
