/*
 * Migrates a legacy home-page manage-group-membership action into a Web UI manage-group-members
 * action. After the base migration, any group selection goes to a TargetGroupSelectionMigrator.
 * The legacy Parameters become member settings: edit permissions, which object types can be
 * searched when adding members, and an LDAP filter. Nested settings objects are read, changed and
 * then assigned back from the inside out: FilterSettings first, then ManageMembersSettings.
 */
namespace Daldalio.Adaxes.Web.Migration.Migrators.Actions
{
    using System;
    using Interop.Adsi.Management.WebUI.Actions;
    using Interop.Adsi.Management.WebUI.Base;
    using LegacyConfiguration;
    using LegacyConfiguration.Home;
    using LegacyConfiguration.ManageDirectory;

    internal class ManageGroupMembersActionMigrator : ActionMigrator
    {
        private IAdmWebUIManageGroupMembersAction target;

        public ManageGroupMembersActionMigrator(IAdmWebUIManageGroupMembersAction target, bool homePageDisabled)
            : base(target, homePageDisabled)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            ManageGroupMembershipHomeActionElement legacyObject = (ManageGroupMembershipHomeActionElement)source;
            base.MigrateCore(legacyObject);
            // Without legacy group selection data, the target's TargetGroupSelection stays as it
            // was.
            if (legacyObject.GroupSelectionInfo != null)
            {
                using (new SectionMark("TargetGroupSelection"))
                {
                    var targetGroupSelectionMigrator = new TargetGroupSelectionMigrator(this.target.TargetGroupSelection);
                    targetGroupSelectionMigrator.Migrate(legacyObject.GroupSelectionInfo);
                }
            }

            // When Parameters is null, the whole ManageMembersSettings block is skipped, so
            // neither permissions nor filters are touched.
            if (legacyObject.Parameters != null)
            {
                using (new SectionMark("ManageMembersSettings"))
                {
                    IAdmWebUIManageGroupMembersSettings manageMembersSettings = this.target.ManageMembersSettings;
                    using (new SectionMark("IsAddMemberEnabled"))
                    {
                        // The single legacy AllowEditing flag drives both adding and removing:
                        // true enables both, and false disables both.
                        manageMembersSettings.IsAddMemberEnabled = legacyObject.Parameters.AllowEditing;
                    }

                    using (new SectionMark("IsRemoveMemberEnabled"))
                    {
                        manageMembersSettings.IsRemoveMemberEnabled = legacyObject.Parameters.AllowEditing;
                    }

                    using (new SectionMark("AddMemberAutoStartSearchEnabled"))
                    {
                        // Set to true unconditionally; no legacy value feeds it.
                        manageMembersSettings.AddMemberAutoStartSearchEnabled = true;
                    }

                    using (new SectionMark("FilterSettings"))
                    {
                        IAdmWebUIMembersFilterSettings filterSettings = manageMembersSettings.FilterSettings;
                        // Every object-type switch below is read from this one flags value with
                        // HasFlag. For example, UsersDisabled | Groups turns on the disabled-user
                        // and group searches and leaves the enabled-user, contact and computer
                        // searches off.
                        SearchObjectTypes searchObjectType = legacyObject.Parameters.ObjectType;
                        using (new SectionMark("EnabledUsersSearchEnabled"))
                        {
                            filterSettings.EnabledUsersSearchEnabled =
                                searchObjectType.HasFlag(SearchObjectTypes.UsersEnabled);
                        }

                        using (new SectionMark("DisabledUsersSearchEnabled"))
                        {
                            filterSettings.DisabledUsersSearchEnabled =
                                searchObjectType.HasFlag(SearchObjectTypes.UsersDisabled);
                        }

                        using (new SectionMark("UsersSearchEnabled"))
                        {
                            // Reads back the two values assigned just above, so it must run after
                            // them. With UsersDisabled | Groups it is true because the
                            // disabled-user search is on, even though the plain Users flag is
                            // absent.
                            filterSettings.UsersSearchEnabled =
                                searchObjectType.HasFlag(SearchObjectTypes.Users) ||
                                filterSettings.EnabledUsersSearchEnabled ||
                                filterSettings.DisabledUsersSearchEnabled;
                        }

                        using (new SectionMark("GroupsSearchEnabled"))
                        {
                            filterSettings.GroupsSearchEnabled =
                                searchObjectType.HasFlag(SearchObjectTypes.Groups);
                        }

                        using (new SectionMark("ContactsSearchEnabled"))
                        {
                            filterSettings.ContactsSearchEnabled =
                                searchObjectType.HasFlag(SearchObjectTypes.Contacts);
                        }

                        using (new SectionMark("ComputersSearchEnabled"))
                        {
                            filterSettings.ComputersSearchEnabled =
                                searchObjectType.HasFlag(SearchObjectTypes.Computers);
                        }

                        using (new SectionMark("LdapFilterEnabled"))
                        {
                            filterSettings.LdapFilterEnabled =
                                legacyObject.Parameters.FilterSelection.HasFlag(MemberFilterSelection.Ldap);
                        }

                        using (new SectionMark("LdapFilter"))
                        {
                            // The LDAP filter text is copied whether or not LdapFilterEnabled
                            // ended up true.
                            filterSettings.LdapFilter = legacyObject.Parameters.LdapFilter;
                        }

                        using (new SectionMark("SelectionFilterEnabled"))
                        {
                            // Must come after the other filter steps because it combines the four
                            // object-type switches set above. In the UsersDisabled | Groups
                            // example it becomes true; when every HasFlag check above returned
                            // false, it is false.
                            filterSettings.SelectionFilterEnabled =
                                filterSettings.UsersSearchEnabled ||
                                filterSettings.GroupsSearchEnabled ||
                                filterSettings.ContactsSearchEnabled ||
                                filterSettings.ComputersSearchEnabled;
                        }

                        // Written back so the members settings hold the modified filter, whether
                        // the getter returned a live object or a copy.
                        manageMembersSettings.FilterSettings = filterSettings;
                    }

                    // Assigned back onto the action for the same reason, once the permissions and
                    // filter are complete.
                    this.target.ManageMembersSettings = manageMembersSettings;
                }
            }
        }

        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();
        }
    }
}
