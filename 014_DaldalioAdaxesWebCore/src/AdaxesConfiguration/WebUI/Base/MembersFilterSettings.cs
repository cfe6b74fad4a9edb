/*
 * Holds the switches of a member search filter: users with enabled and disabled variants, groups,
 * contacts, computers, several mailbox kinds, an overall selection-filter switch and an optional
 * LDAP filter. It is a plain immutable holder of twelve flags and one string, with no validation
 * or logic of its own.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
public class MembersFilterSettings
{
	readonly bool selectionFilterEnabled;
	readonly bool usersSearchEnabled;
	readonly bool disabledUsersSearchEnabled;
	readonly bool enabledUsersSearchEnabled;
	readonly bool groupsSearchEnabled;
	readonly bool contactsSearchEnabled;
	readonly bool computersSearchEnabled;
	readonly bool ldapFilterEnabled;
	readonly string ldapFilter;
	readonly bool mailboxesEnabled;
	readonly bool linkedMailboxesEnabled;
	readonly bool roomMailboxesEnabled;
	readonly bool equipmentMailboxesEnabled;

	/// <summary>
	/// All thirteen arguments are positional and twelve of them are bools, so a call site that
	/// swaps two flags still compiles. The parameter order matches the field order, which helps
	/// keep calls aligned.
	/// </summary>
	public MembersFilterSettings(
		bool selectionFilterEnabled,
		bool usersSearchEnabled,
		bool disabledUsersSearchEnabled,
		bool enabledUsersSearchEnabled,
		bool groupsSearchEnabled,
		bool contactsSearchEnabled,
		bool computersSearchEnabled,
		bool ldapFilterEnabled,
		string ldapFilter,
		bool mailboxesEnabled,
		bool linkedMailboxesEnabled,
		bool roomMailboxesEnabled,
		bool equipmentMailboxesEnabled)
	{
		// No combination is rejected because the flags are independent. For example,
		// disabledUsersSearchEnabled can be true while usersSearchEnabled is false, and nothing
		// derives one flag from another.
		this.selectionFilterEnabled = selectionFilterEnabled;
		this.usersSearchEnabled = usersSearchEnabled;
		this.disabledUsersSearchEnabled = disabledUsersSearchEnabled;
		this.enabledUsersSearchEnabled = enabledUsersSearchEnabled;
		this.groupsSearchEnabled = groupsSearchEnabled;
		this.contactsSearchEnabled = contactsSearchEnabled;
		this.computersSearchEnabled = computersSearchEnabled;
		this.ldapFilterEnabled = ldapFilterEnabled;
		// The filter text is stored even when ldapFilterEnabled is false, and it may be null or
		// empty while that flag is true, so readers should check both.
		this.ldapFilter = ldapFilter;
		this.mailboxesEnabled = mailboxesEnabled;
		this.linkedMailboxesEnabled = linkedMailboxesEnabled;
		this.roomMailboxesEnabled = roomMailboxesEnabled;
		this.equipmentMailboxesEnabled = equipmentMailboxesEnabled;
	}

	public bool SelectionFilterEnabled
	{
		get { return selectionFilterEnabled; }
	}

	public bool UsersSearchEnabled
	{
		get { return usersSearchEnabled; }
	}

	public bool DisabledUsersSearchEnabled
	{
		get { return disabledUsersSearchEnabled; }
	}

	public bool EnabledUsersSearchEnabled
	{
		get { return enabledUsersSearchEnabled; }
	}

	public bool GroupsSearchEnabled
	{
		get { return groupsSearchEnabled; }
	}

	public bool ContactsSearchEnabled
	{
		get { return contactsSearchEnabled; }
	}

	public bool ComputersSearchEnabled
	{
		get { return computersSearchEnabled; }
	}

	public bool LdapFilterEnabled
	{
		get { return ldapFilterEnabled; }
	}

	public string LdapFilter
	{
		get { return ldapFilter; }
	}

	public bool MailboxesEnabled
	{
		get { return mailboxesEnabled; }
	}

	public bool LinkedMailboxesEnabled
	{
		get { return linkedMailboxesEnabled; }
	}

	public bool RoomMailboxesEnabled
	{
		get { return roomMailboxesEnabled; }
	}

	public bool EquipmentMailboxesEnabled
	{
		get { return equipmentMailboxesEnabled; }
	}
}
}
