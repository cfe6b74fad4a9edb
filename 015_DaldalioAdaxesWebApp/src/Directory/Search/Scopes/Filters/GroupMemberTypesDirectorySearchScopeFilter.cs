/*
 * Describes which kinds of group members a search returns, using eight independent flags, and
 * registers a handler that turns those flags into an LDAP filter. The handler's only setter passes
 * the filter to BuildGroupMemberTypesFilter in the generic base handler. When no flag is set,
 * IsEmpty is true and that builder includes every readable type instead of none.
 */
using System;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
	public class GroupMemberTypesDirectorySearchScopeFilter :
		DirectorySearchScopeFilter
	{
		public const string TypeName = "GroupMemberTypes";

		/// <summary>
		/// The flags are not exclusive: each set flag adds its type as one alternative in an OR.
		/// Setting both EnabledUsersOnly and DisabledUsersOnly includes users in either state.
		/// </summary>
		private bool enabledUsersOnly;
		private bool disabledUsersOnly;
		private bool groupsOnly;
		private bool contactsOnly;
		private bool computersOnly;
		private bool linkedMailboxesOnly;
		private bool roomMailboxesOnly;
		private bool equipmentMailboxesOnly;

		public bool EnabledUsersOnly
		{
			get { return enabledUsersOnly; }
			set { enabledUsersOnly = value; }
		}

		public bool DisabledUsersOnly
		{
			get { return disabledUsersOnly; }
			set { disabledUsersOnly = value; }
		}

		public bool GroupsOnly
		{
			get { return groupsOnly; }
			set { groupsOnly = value; }
		}

		public bool ContactsOnly
		{
			get { return contactsOnly; }
			set { contactsOnly = value; }
		}

		public bool ComputersOnly
		{
			get { return computersOnly; }
			set { computersOnly = value; }
		}

		public bool LinkedMailboxesOnly
		{
			get { return linkedMailboxesOnly; }
			set { linkedMailboxesOnly = value; }
		}

		public bool RoomMailboxesOnly
		{
			get { return roomMailboxesOnly; }
			set { roomMailboxesOnly = value; }
		}

		public bool EquipmentMailboxesOnly
		{
			get { return equipmentMailboxesOnly; }
			set { equipmentMailboxesOnly = value; }
		}

		/// <summary>
		/// True only when all eight flags are false; the builder reads this as "every member type".
		/// </summary>
		public bool IsEmpty()
		{
			return
				!enabledUsersOnly &&
				!disabledUsersOnly &&
				!groupsOnly &&
				!contactsOnly &&
				!computersOnly &&
				!linkedMailboxesOnly &&
				!roomMailboxesOnly &&
				!equipmentMailboxesOnly;
		}
	}

	[ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
	public class GroupMemberTypesDirectorySearchScopeFilterHandler :
		GroupMembersDirectorySearchScopeFilterHandler<
			GroupMemberTypesDirectorySearchScopeFilter>
	{
		/// <summary>
		/// After the argument checks, the filter and the resolved LDAP filter are wrapped,
		/// unchanged, into a single setter.
		/// </summary>
		protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(
			GroupMemberTypesDirectorySearchScopeFilter filter,
			string resolvedLdapFilter,
			ICreateDirectorySearcherContext context)
		{
			if (filter == null)
				throw new ArgumentNullException("filter");

			if (context == null)
				throw new ArgumentNullException("context");

			return new IDirectorySearchScopeFilterSetter[]
			{
				new GroupMemberTypesDirectorySearchScopeFilterSetter(
					filter, resolvedLdapFilter, context)
			};
		}

		private class GroupMemberTypesDirectorySearchScopeFilterSetter :
			ConstantDirectorySearchScopeFilterSetter
		{
			public GroupMemberTypesDirectorySearchScopeFilterSetter(
				GroupMemberTypesDirectorySearchScopeFilter filter,
				string additionalLdapFilter,
				ICreateDirectorySearcherContext createSearcherContext)
				: base(filter, additionalLdapFilter, createSearcherContext)
			{
			}

			/// <summary>
			/// Only the context is checked here; the flags are read inside the shared builder.
			/// </summary>
			protected override string BuildLdapFilterCore(IBuildLdapFilterContext buildFilterContext)
			{
				if (buildFilterContext == null)
					throw new ArgumentNullException("buildFilterContext");

				return BuildGroupMemberTypesFilter(Filter, buildFilterContext);
			}
		}
	}
}
