/*
 * Migrates a legacy member section into a members section. After the common section step, the add
 * and remove permissions and the member search filter settings are copied into the section's
 * manage-members settings. Nested settings objects are read from the target, changed and written
 * back through their setters: filter settings into the manage-members settings, and those into the
 * section. Defaults enable adding and removing members and automatic search, turn the indirect
 * membership options and every filter off, and clear the LDAP filter.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.Sections
{
	internal class MembersSectionMigrator : DirectoryObjectViewSectionMigrator
	{
		IAdmWebUIMembersSection target;

		public MembersSectionMigrator(IAdmWebUIMembersSection target)
			: base(target)
		{
			if (target == null)
			{
				throw new ArgumentNullException(nameof(target));
			}

			this.target = target;
		}

		protected override void MigrateCore(object source)
		{
			DirectoryObjectMemberSectionElement legacy = (DirectoryObjectMemberSectionElement)source;

			base.MigrateCore(source);

			// Manage members settings
			using (new SectionMark(nameof(target.ManageMembersSettings)))
			{
				// The manage-members settings are fetched once, and every change below goes to
				// this object until it is assigned back at the end.
				IAdmWebUIManageGroupMembersSettings manageMembersSettings = target.ManageMembersSettings;

				// Permissions
				using (new SectionMark(nameof(manageMembersSettings.IsAddMemberEnabled)))
				{
					// A single AllowEditing flag drives both adding and removing, so migration
					// always sets the two to the same value.
					manageMembersSettings.IsAddMemberEnabled = legacy.AllowEditing;
				}

				using (new SectionMark(nameof(manageMembersSettings.IsRemoveMemberEnabled)))
				{
					manageMembersSettings.IsRemoveMemberEnabled = legacy.AllowEditing;
				}

				SectionMark.Reset();
				// Members filter
				IAdmWebUIMembersFilterSettings settings = manageMembersSettings.FilterSettings;

				using (new SectionMark(nameof(settings.SelectionFilterEnabled)))
				{
					// Each setting tests one flag with HasFlag, which is true only when every bit
					// of that flag is set. A legacy selection holding both Selected and Ldap
					// therefore gives SelectionFilterEnabled and LdapFilterEnabled both true.
					settings.SelectionFilterEnabled = legacy.FilterSelection.HasFlag(MemberFilterSelection.Selected);
				}

				using (new SectionMark(nameof(settings.UsersSearchEnabled)))
				{
					// Object types are tested independently, so several search kinds can be
					// enabled at once.
					settings.UsersSearchEnabled = legacy.ObjectType.HasFlag(SearchObjectTypes.Users);
				}

				using (new SectionMark(nameof(settings.DisabledUsersSearchEnabled)))
				{
					settings.DisabledUsersSearchEnabled = legacy.ObjectType.HasFlag(SearchObjectTypes.UsersDisabled);
				}

				using (new SectionMark(nameof(settings.EnabledUsersSearchEnabled)))
				{
					settings.EnabledUsersSearchEnabled = legacy.ObjectType.HasFlag(SearchObjectTypes.UsersEnabled);
				}

				using (new SectionMark(nameof(settings.GroupsSearchEnabled)))
				{
					settings.GroupsSearchEnabled = legacy.ObjectType.HasFlag(SearchObjectTypes.Groups);
				}

				using (new SectionMark(nameof(settings.ContactsSearchEnabled)))
				{
					settings.ContactsSearchEnabled = legacy.ObjectType.HasFlag(SearchObjectTypes.Contacts);
				}

				using (new SectionMark(nameof(settings.ComputersSearchEnabled)))
				{
					settings.ComputersSearchEnabled = legacy.ObjectType.HasFlag(SearchObjectTypes.Computers);
				}

				using (new SectionMark(nameof(settings.LdapFilterEnabled)))
				{
					settings.LdapFilterEnabled = legacy.FilterSelection.HasFlag(MemberFilterSelection.Ldap);
				}

				using (new SectionMark(nameof(settings.LdapFilter)))
				{
					// The filter text is copied even when LdapFilterEnabled ends up false.
					settings.LdapFilter = legacy.LdapFilter;
				}

				SectionMark.Reset();
				// Filter settings are written back to the manage-members settings before those are
				// written to the section, so the inner changes are set first.
				manageMembersSettings.FilterSettings = settings;

				target.ManageMembersSettings = manageMembersSettings;
			}
		}

		protected override void SetDefaultsCore()
		{
			base.SetDefaultsCore();

			using (new SectionMark(nameof(target.ManageMembersSettings)))
			{
				IAdmWebUIManageGroupMembersSettings manageMembersSettings = target.ManageMembersSettings;

				using (new SectionMark(nameof(manageMembersSettings.IsAddMemberEnabled)))
				{
					manageMembersSettings.IsAddMemberEnabled = true;
				}

				using (new SectionMark(nameof(manageMembersSettings.IsRemoveMemberEnabled)))
				{
					manageMembersSettings.IsRemoveMemberEnabled = true;
				}

				// MigrateCore assigns neither automatic search nor indirect membership options, so
				// after a migration these keep whatever value the target already had.
				using (new SectionMark(nameof(manageMembersSettings.AddMemberAutoStartSearchEnabled)))
				{
					manageMembersSettings.AddMemberAutoStartSearchEnabled = true;
				}

				using (new SectionMark(nameof(manageMembersSettings.IndirectMembershipOptions)))
				{
					IAdmWebUIDisplayCheckboxOptions indirectMembershipOptions = manageMembersSettings.IndirectMembershipOptions;

					using (new SectionMark(nameof(indirectMembershipOptions.DefaultValue)))
					{
						indirectMembershipOptions.DefaultValue = false;
					}

					using (new SectionMark(nameof(indirectMembershipOptions.IsHidden)))
					{
						indirectMembershipOptions.IsHidden = false;
					}

					using (new SectionMark(nameof(indirectMembershipOptions.IsReadOnly)))
					{
						indirectMembershipOptions.IsReadOnly = false;
					}

					// The checkbox options are written back before the filter settings are
					// handled.
					manageMembersSettings.IndirectMembershipOptions = indirectMembershipOptions;
				}

				SectionMark.Reset();
				// Filter defaults mirror the migrated properties, with each one switched off.
				IAdmWebUIMembersFilterSettings settings = manageMembersSettings.FilterSettings;

				using (new SectionMark(nameof(settings.SelectionFilterEnabled)))
				{
					settings.SelectionFilterEnabled = false;
				}

				using (new SectionMark(nameof(settings.UsersSearchEnabled)))
				{
					settings.UsersSearchEnabled = false;
				}

				using (new SectionMark(nameof(settings.DisabledUsersSearchEnabled)))
				{
					settings.DisabledUsersSearchEnabled = false;
				}

				using (new SectionMark(nameof(settings.EnabledUsersSearchEnabled)))
				{
					settings.EnabledUsersSearchEnabled = false;
				}

				using (new SectionMark(nameof(settings.GroupsSearchEnabled)))
				{
					settings.GroupsSearchEnabled = false;
				}

				using (new SectionMark(nameof(settings.ContactsSearchEnabled)))
				{
					settings.ContactsSearchEnabled = false;
				}

				using (new SectionMark(nameof(settings.ComputersSearchEnabled)))
				{
					settings.ComputersSearchEnabled = false;
				}

				using (new SectionMark(nameof(settings.LdapFilterEnabled)))
				{
					settings.LdapFilterEnabled = false;
				}

				using (new SectionMark(nameof(settings.LdapFilter)))
				{
					settings.LdapFilter = null;
				}

				SectionMark.Reset();
				manageMembersSettings.FilterSettings = settings;

				target.ManageMembersSettings = manageMembersSettings;
			}
		}
	}
}
