using System;

using Daldalio.Adaxes.Web.Common.Configuration.Sections;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    /// <summary>
    /// Configuration of the members filter dialog.
    /// </summary>
    [Serializable]
    public class MembersFilterSettings
    {
        #region Fields

        /// <summary>
        /// Each flag is fixed at construction and the class offers no setters, so a different
        /// dialog setup needs a new instance.
        /// </summary>
        private readonly bool selectionFilterEnabled;
        private readonly bool usersSearchEnabled;
        private readonly bool disabledUsersSearchEnabled;
        private readonly bool enabledUsersSearchEnabled;
        private readonly bool groupsSearchEnabled;
        private readonly bool contactsSearchEnabled;
        private readonly bool computersSearchEnabled;

        private readonly bool ldapFilterEnabled;
        /// <summary>
        /// Kept apart from ldapFilterEnabled: the filter text is stored even when filtering by LDAP
        /// is off, and may be null.
        /// </summary>
        private readonly string ldapFilter;
        #region Exchange
        /// <summary>
        /// These four flags only control which mailbox kinds the dialog can search for, and are fed
        /// in after the LDAP pair in the constructor.
        /// </summary>
        private readonly bool mailboxesEnabled;
        private readonly bool linkedMailboxesEnabled;
        private readonly bool roomMailboxesEnabled;
        private readonly bool equipmentMailboxesEnabled;
        #endregion //Exchange
        #endregion //Fields

        #region Constructor

        /// <summary>
        /// Creates configuration of the members filter dialog.
        /// </summary>
        /// <param name="selectionFilterEnabled">Is filter by selection enabled.</param>
        /// <param name="usersSearchEnabled">Is searching users enabled.</param>
        /// <param name="disabledUsersSearchEnabled">Is searching disabled users enabled.</param>
        /// <param name="enabledUsersSearchEnabled">Is searching enabled users enabled.</param>
        /// <param name="groupsSearchEnabled">Is searching groups enabled.</param>
        /// <param name="contactsSearchEnabled">Is searching contacts enabled.</param>
        /// <param name="computersSearchEnabled">Is searching computers enabled.</param>
        /// <param name="ldapFilterEnabled">Is filter by LDAP filter enabled.</param>
        /// <param name="ldapFilter">Default LDAP filter.</param>
        /// <param name="mailboxesEnabled">Is searching mailboxes enabled.</param>
        /// <param name="linkedMailboxesEnabled">Is searching linked mailboxes enabled.</param>
        /// <param name="roomMailboxesEnabled">Is searching room mailboxes enabled.</param>
        /// <param name="equipmentMailboxesEnabled">Is searching equipment mailboxes enabled.</param>
        public MembersFilterSettings(
            bool selectionFilterEnabled,
            bool usersSearchEnabled,
            bool disabledUsersSearchEnabled,
            bool enabledUsersSearchEnabled,
            bool groupsSearchEnabled,
            bool contactsSearchEnabled,
            bool computersSearchEnabled,

            bool ldapFilterEnabled,
            string ldapFilter
            #region Exchange
            ,
            bool mailboxesEnabled,
            bool linkedMailboxesEnabled,
            bool roomMailboxesEnabled,
            bool equipmentMailboxesEnabled
            #endregion //Exchange
            )
        {
            this.selectionFilterEnabled = selectionFilterEnabled;
            this.usersSearchEnabled = usersSearchEnabled;
            this.disabledUsersSearchEnabled = disabledUsersSearchEnabled;
            this.enabledUsersSearchEnabled = enabledUsersSearchEnabled;
            this.groupsSearchEnabled = groupsSearchEnabled;
            this.contactsSearchEnabled = contactsSearchEnabled;
            this.computersSearchEnabled = computersSearchEnabled;

            this.ldapFilterEnabled = ldapFilterEnabled;
            // Stored as given, with no null or syntax check, so consumers must handle a null or
            // empty filter.
            this.ldapFilter = ldapFilter;

            #region Exchange
            // The Exchange flags come last in the parameter list; callers that pass arguments by
            // position must keep this order.
            this.mailboxesEnabled = mailboxesEnabled;
            this.linkedMailboxesEnabled = linkedMailboxesEnabled;
            this.roomMailboxesEnabled = roomMailboxesEnabled;
            this.equipmentMailboxesEnabled = equipmentMailboxesEnabled;
            #endregion //Exchange            
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Are filters by selection enabled.
        /// </summary>
        public bool SelectionFilterEnabled
        {
            get { return selectionFilterEnabled; }
        }

        /// <summary>
        /// Is searching users enabled.
        /// </summary>
        public bool UsersSearchEnabled
        {
            get { return usersSearchEnabled; }
        }

        /// <summary>
        /// Is searching disabled users enabled.
        /// </summary>
        public bool DisabledUsersSearchEnabled
        {
            get { return disabledUsersSearchEnabled; }
        }

        /// <summary>
        /// Is searching enabled users enabled.
        /// </summary>
        public bool EnabledUsersSearchEnabled
        {
            get { return enabledUsersSearchEnabled; }
        }

        /// <summary>
        /// Is searching groups enabled.
        /// </summary>
        public bool GroupsSearchEnabled
        {
            get { return groupsSearchEnabled; }
        }

        /// <summary>
        /// Is searching contacts enabled.
        /// </summary>
        public bool ContactsSearchEnabled
        {
            get { return contactsSearchEnabled; }
        }

        /// <summary>
        /// Is searching computers enabled.
        /// </summary>
        public bool ComputersSearchEnabled
        {
            get { return computersSearchEnabled; }
        }

        /// <summary>
        /// Is filter by LDAP filter exist.
        /// </summary>
        public bool LdapFilterEnabled
        {
            get { return ldapFilterEnabled; }
        }

        /// <summary>
        /// Default LDAP filter.
        /// </summary>
        public string LdapFilter
        {
            get { return ldapFilter; }
        }

        #region Exchange
        /// <summary>
        /// Is searching mailboxes enabled.
        /// </summary>
        public bool MailboxesEnabled
        {
            get { return mailboxesEnabled; }
        }

        /// <summary>
        /// Is searching liked mailboxes enabled.
        /// </summary>
        public bool LinkedMailboxesEnabled
        {
            get { return linkedMailboxesEnabled; }
        }

        /// <summary>
        /// Is searching room mailboxes enabled.
        /// </summary>
        public bool RoomMailboxesEnabled
        {
            get { return roomMailboxesEnabled; }
        }

        /// <summary>
        /// Is searching equipment mailboxes enabled.
        /// </summary>
        public bool EquipmentMailboxesEnabled
        {
            get { return equipmentMailboxesEnabled; }
        }
        #endregion //Exchange
        #endregion //Properties
    }
}
