/*
 * Holds the web UI's member search filter: a master switch, flags for which object kinds to
 * include, with users split into enabled and disabled accounts, an optional LDAP filter, and
 * mailbox-kind flags. Every value is a bool or string behind a direct XML attribute accessor, with
 * no defaults, checks or links between flags. Callers can fill an instance either through the
 * thirteen-argument constructor or property by property, as XmlSerializer does.
 */
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
    [System.Serializable()]
    public class AdmWebUIMembersFilterSettings : IAdmWebUIMembersFilterSettings2
    {
        /// <summary>
        /// Master switch; the per-kind flags keep their values whether it is on or off.
        /// </summary>
        private bool selectionFilterEnabled;
        private bool usersSearchEnabled;
        /// <summary>
        /// These two narrow the user search by account state. Nothing here requires
        /// UsersSearchEnabled to be set for them to be stored.
        /// </summary>
        private bool disabledUsersSearchEnabled;
        private bool enabledUsersSearchEnabled;
        private bool groupsSearchEnabled;
        private bool contactsSearchEnabled;
        private bool computersSearchEnabled;
        /// <summary>
        /// Stored separately from ldapFilter, so the text survives while the filter is switched
        /// off.
        /// </summary>
        private bool ldapFilterEnabled;
        private string ldapFilter;
        /// <summary>
        /// The mailbox flags are plain bools too, set and saved on their own regardless of the
        /// object-kind flags above.
        /// </summary>
        private bool mailboxesEnabled;
        private bool linkedMailboxesEnabled;
        private bool roomMailboxesEnabled;
        private bool equipmentMailboxesEnabled;

        /// <summary>
        /// Required by XmlSerializer. A new instance has every flag false and a null LDAP filter.
        /// </summary>
        public AdmWebUIMembersFilterSettings()
        { }

        /// <summary>
        /// Arguments are positional and mostly bool, so two of them can be swapped without a
        /// compile error. The order matches the field list: selection, users, disabled users,
        /// enabled users, groups, contacts, computers, LDAP flag and text, then the four mailbox
        /// flags.
        /// </summary>
        public AdmWebUIMembersFilterSettings(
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
            this.selectionFilterEnabled = selectionFilterEnabled;
            this.usersSearchEnabled = usersSearchEnabled;
            this.disabledUsersSearchEnabled = disabledUsersSearchEnabled;
            this.enabledUsersSearchEnabled = enabledUsersSearchEnabled;
            this.groupsSearchEnabled = groupsSearchEnabled;
            this.contactsSearchEnabled = contactsSearchEnabled;
            this.computersSearchEnabled = computersSearchEnabled;
            this.ldapFilterEnabled = ldapFilterEnabled;
            // Taken as given; null stays null and is then left out of the XML.
            this.ldapFilter = ldapFilter;
            this.mailboxesEnabled = mailboxesEnabled;
            this.linkedMailboxesEnabled = linkedMailboxesEnabled;
            this.roomMailboxesEnabled = roomMailboxesEnabled;
            this.equipmentMailboxesEnabled = equipmentMailboxesEnabled;
        }

        /// <summary>
        /// The attribute names below are what saved XML is matched against. Renaming one makes that
        /// setting read back as false, or null for the filter.
        /// </summary>
        [XmlAttribute("selectionFilterEnabled")]
        public bool SelectionFilterEnabled
        {
            get { return selectionFilterEnabled; }
            set { selectionFilterEnabled = value; }
        }

        [XmlAttribute("usersSearchEnabled")]
        public bool UsersSearchEnabled
        {
            get { return usersSearchEnabled; }
            set { usersSearchEnabled = value; }
        }

        [XmlAttribute("disabledUsersSearchEnabled")]
        public bool DisabledUsersSearchEnabled
        {
            get { return disabledUsersSearchEnabled; }
            set { disabledUsersSearchEnabled = value; }
        }

        [XmlAttribute("enabledUsersSearchEnabled")]
        public bool EnabledUsersSearchEnabled
        {
            get { return enabledUsersSearchEnabled; }
            set { enabledUsersSearchEnabled = value; }
        }

        [XmlAttribute("groupsSearchEnabled")]
        public bool GroupsSearchEnabled
        {
            get { return groupsSearchEnabled; }
            set { groupsSearchEnabled = value; }
        }

        [XmlAttribute("contactsSearchEnabled")]
        public bool ContactsSearchEnabled
        {
            get { return contactsSearchEnabled; }
            set { contactsSearchEnabled = value; }
        }

        [XmlAttribute("computersSearchEnabled")]
        public bool ComputersSearchEnabled
        {
            get { return computersSearchEnabled; }
            set { computersSearchEnabled = value; }
        }

        [XmlAttribute("ldapFilterEnabled")]
        public bool LdapFilterEnabled
        {
            get { return ldapFilterEnabled; }
            set { ldapFilterEnabled = value; }
        }

        /// <summary>
        /// The only string setting; any text, empty or null, is accepted without checks.
        /// </summary>
        [XmlAttribute("ldapFilter")]
        public string LdapFilter
        {
            get { return ldapFilter; }
            set { ldapFilter = value; }
        }

        [XmlAttribute("mailboxesEnabled")]
        public bool MailboxesEnabled
        {
            get { return mailboxesEnabled; }
            set { mailboxesEnabled = value; }
        }

        [XmlAttribute("linkedMailboxesEnabled")]
        public bool LinkedMailboxesEnabled
        {
            get { return linkedMailboxesEnabled; }
            set { linkedMailboxesEnabled = value; }
        }

        [XmlAttribute("roomMailboxesEnabled")]
        public bool RoomMailboxesEnabled
        {
            get { return roomMailboxesEnabled; }
            set { roomMailboxesEnabled = value; }
        }

        [XmlAttribute("equipmentMailboxesEnabled")]
        public bool EquipmentMailboxesEnabled
        {
            get { return equipmentMailboxesEnabled; }
            set { equipmentMailboxesEnabled = value; }
        }
    }
}
