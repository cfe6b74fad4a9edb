/*
 * Migrates the legacy settings of the add-members operation onto a web UI add-members operation
 * object, on top of the common operation migration done by the base class. MigrateCore first lets
 * the base class fill operationInfo. It then takes the members parameters from the general object
 * view element when that element exists, and otherwise from the grid view element. It turns the
 * legacy object type flags and filter selection into the target's filter settings. SetDefaultsCore
 * turns every filter off and enables automatic search start.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;
using System;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Operations
{
	class AddMembersOperationMigrator : OperationMigrator
	{
		private readonly IAdmWebUIAddMembersOperation target;

		public AddMembersOperationMigrator(IAdmWebUIAddMembersOperation target, string operationName)
			: base(target, operationName)
		{
			if (target == null)
				throw new ArgumentNullException(nameof(target));

			this.target = target;
		}

		protected override void MigrateCore(object source)
		{
			var wiSettings = (WebInterfaceSection)source;
			base.MigrateCore(source);

			DirectoryObjectMembersOperationParametersElement operationParameters = null;

			// Both lookups can run, and the general object view assignment comes second, so its
			// parameters win when the operation exists in both places.
			if(operationInfo.GridViewElement != null)
				operationParameters =
					(DirectoryObjectMembersOperationParametersElement)operationInfo.GridViewElement.Parameters;

			if (operationInfo.GeneralObjectViewElement != null)
			{
				operationParameters =
					(DirectoryObjectMembersOperationParametersElement)operationInfo.GeneralObjectViewElement.Parameters;
			}

			// Nothing on the target changes when neither element exists or its Parameters is null,
			// because the cast then yields null.
			if (operationParameters != null)
			{
				DirectoryObjectMembersParametersElement operationMemberParams = operationParameters.Parameters;

				using (new SectionMark("FilterEnabled"))
				{
					target.FilterEnabled = operationMemberParams.Enabled;
				}

				using (new SectionMark("FilterSettings"))
				{
					var target2 = target.FilterSettings;
					var searchType = operationMemberParams.ObjectType;

					using(new SectionMark("EnabledUsersSearchEnabled"))
					{
						target2.EnabledUsersSearchEnabled = searchType.HasFlag(SearchObjectTypes.UsersEnabled);
					}

					using (new SectionMark("DisabledUsersSearchEnabled"))
					{
						target2.DisabledUsersSearchEnabled = searchType.HasFlag(SearchObjectTypes.UsersDisabled);
					}

					// Must stay after the two lines above because it reads them: a legacy value of
					// UsersDisabled | Groups gives enabled users false, disabled users true, and
					// therefore UsersSearchEnabled true.
					using (new SectionMark("UsersSearchEnabled"))
					{
						target2.UsersSearchEnabled = searchType.HasFlag(SearchObjectTypes.Users) || target2.EnabledUsersSearchEnabled || target2.DisabledUsersSearchEnabled;
					}

					using (new SectionMark("GroupsSearchEnabled"))
					{
						target2.GroupsSearchEnabled = searchType.HasFlag(SearchObjectTypes.Groups);
					}

					using (new SectionMark("ContactsSearchEnabled"))
					{
						target2.ContactsSearchEnabled = searchType.HasFlag(SearchObjectTypes.Contacts);
					}

					using (new SectionMark("ComputersSearchEnabled"))
					{
						target2.ComputersSearchEnabled = searchType.HasFlag(SearchObjectTypes.Computers);
					}

					using (new SectionMark("LdapFilterEnabled"))
					{
						target2.LdapFilterEnabled = operationMemberParams.FilterSelection.HasFlag(MemberFilterSelection.Ldap);
					}

					using (new SectionMark("LdapFilter"))
					{
						target2.LdapFilter = operationMemberParams.LdapFilter;
					}

					using (new SectionMark("SelectionFilterEnabled"))
					{
						// Derived from the four type switches already set, so it has to stay after
						// them; in the example above it becomes true through users and groups.
						target2.SelectionFilterEnabled = target2.UsersSearchEnabled || target2.GroupsSearchEnabled || target2.ContactsSearchEnabled || target2.ComputersSearchEnabled;
					}
					
					target.FilterSettings = target2;
				}
			}
		}

		protected override void SetDefaultsCore()
		{
			base.SetDefaultsCore();

			target.FilterEnabled = false;

			var filterSettings = target.FilterSettings;

			// Every switch MigrateCore writes is turned off here and the LDAP filter is emptied,
			// and the edited settings are assigned back at the end, as in MigrateCore.
			filterSettings.SelectionFilterEnabled = false;
			filterSettings.UsersSearchEnabled = false;
			filterSettings.EnabledUsersSearchEnabled = false;
			filterSettings.DisabledUsersSearchEnabled = false;
			filterSettings.GroupsSearchEnabled = false;
			filterSettings.ContactsSearchEnabled = false;
			filterSettings.ComputersSearchEnabled = false;
			filterSettings.LdapFilterEnabled = false;
			filterSettings.LdapFilter = String.Empty;
			target.FilterSettings = filterSettings;

			// MigrateCore never sets AutoStartSearchEnabled, so in the shown code its value comes
			// only from this line.
			target.AutoStartSearchEnabled = true;
		}
	}
}
