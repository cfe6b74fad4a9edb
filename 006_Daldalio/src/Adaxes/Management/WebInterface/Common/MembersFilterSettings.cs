/*
 * Legacy filter for group members, read from XML, that lists which object types may be selected
 * and can add an LDAP filter string. The types are users, groups, contacts, computers and three
 * mailbox kinds. ToCriteriaSettings maps the checked types to a case-insensitive dictionary of
 * type name to extra criteria. It passes that dictionary, with the parsed filter, to
 * FromLegacySettings. Users can be narrowed to only enabled or only disabled accounts through
 * GetCriteriaForEnabledDisabledUser. The mailbox kinds count only when the general mailbox flag is
 * on.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Criteria.CriteriaParsing;


namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    [Obsolete("Deprecated since Adaxes 2022. Use CriteriaSettings instead.")]
    public class MembersFilterSettings
    {

        #region Private fields

        /// <summary>
        /// Master switch for all the type checkboxes below: when false, ToCriteriaSettings passes
        /// an empty type map whatever they hold.
        /// </summary>
        private bool selectionFilterEnabled;

        private bool usersSearchEnabled;
        /// <summary>
        /// Together with enabledUsersSearchEnabled, this narrows users only when exactly one of the
        /// two is set.
        /// </summary>
        private bool disabledUsersSearchEnabled;
        private bool enabledUsersSearchEnabled;
        private bool groupsSearchEnabled;
        private bool contactsSearchEnabled;
        private bool computersSearchEnabled;

        private bool ldapFilterEnabled;
        private string ldapFilter;

        /// <summary>
        /// Gate for the three mailbox kinds. With it off, the linked, room and equipment flags are
        /// ignored. With it on but none of them set, no mailbox type is added.
        /// </summary>
        private bool mailboxesEnabled;
        private bool linkedMailboxesEnabled;

        private bool roomMailboxesEnabled;
        private bool equipmentMailboxesEnabled;

        #endregion

        public MembersFilterSettings() {  }

        /// <summary>
        /// Copies every flag and the filter string as given; the filter is not parsed or checked
        /// until ToCriteriaSettings.
        /// </summary>
        public MembersFilterSettings(bool selectionFilterEnabled, bool usersSearchEnabled, bool disabledUsersSearchEnabled,
            bool enabledUsersSearchEnabled, bool groupsSearchEnabled, bool contactsSearchEnabled, bool computersSearchEnabled,
            bool ldapFilterEnabled, string ldapFilter, bool mailboxesEnabled, bool linkedMailboxesEnabled, bool roomMailboxesEnabled,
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
            this.ldapFilter = ldapFilter;
            this.mailboxesEnabled = mailboxesEnabled;
            this.linkedMailboxesEnabled = linkedMailboxesEnabled;
            this.roomMailboxesEnabled = roomMailboxesEnabled;
            this.equipmentMailboxesEnabled = equipmentMailboxesEnabled;
        }

        #region Public properties

        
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

        #endregion

        /// <summary>
        /// Returns a new CriteriaSettings on each call. The LDAP filter is parsed only when it is
        /// enabled and non-blank; otherwise null is passed for it.
        /// </summary>
        public CriteriaSettings ToCriteriaSettings()
        {
            var criteriaSettings = new CriteriaSettings();

            // A fresh dictionary is made per call, so the Add calls in
            // AddAllowedObjectTypesCriteriaItems never meet an existing key.
            var objectTypesCriteriaItems = new Dictionary<string, CompoundCriteriaItem>(StringComparer.OrdinalIgnoreCase);
            if (SelectionFilterEnabled)
            {
                AddAllowedObjectTypesCriteriaItems(objectTypesCriteriaItems);
            }

            Directory.Criteria.Criteria filterCriteria = null;
            if (LdapFilterEnabled && !string.IsNullOrWhiteSpace(LdapFilter))
            {
                filterCriteria = CriteriaParser.ParseSafe(LdapFilter,
                    new CriteriaParsingContext(false, true, ServiceContext.Instance));
            }

            criteriaSettings.FromLegacySettings(objectTypesCriteriaItems, filterCriteria);

            return criteriaSettings;
        }

        /// <summary>
        /// Fills the map with one entry per checked type; a null value means the type is allowed
        /// with no extra criteria. For example, users with only disabled accounts, plus groups,
        /// gives two entries. User maps to a compound holding the disabled-account criterion, and
        /// group maps to null.
        /// </summary>
        private void AddAllowedObjectTypesCriteriaItems(Dictionary<string, CompoundCriteriaItem> objectTypesCriteriaItems)
        {
            if (usersSearchEnabled)
            {
                CompoundCriteriaItem enabledDisabledUserFilterAttr = null;
                // The helper is called twice, once to test and once to fill the compound, so the
                // stored item is a fresh instance from the second call.
                if (GetCriteriaForEnabledDisabledUser() != null)
                {
                    enabledDisabledUserFilterAttr = new CompoundCriteriaItem()
                    {
                        Items =
                        {
                            GetCriteriaForEnabledDisabledUser()
                        }
                    };
                }
                // When both or neither account state is checked, user is added with null, that is,
                // with no account state criterion.
                objectTypesCriteriaItems.Add("user", enabledDisabledUserFilterAttr);
            }

            if (groupsSearchEnabled)
            {
                objectTypesCriteriaItems.Add("group", null);
            }

            if (computersSearchEnabled)
            {
                objectTypesCriteriaItems.Add("computer", null);
            }

            if (contactsSearchEnabled)
            {
                objectTypesCriteriaItems.Add("contact", null);
            }

            if (mailboxesEnabled)
            {
                if (linkedMailboxesEnabled)
                {
                    objectTypesCriteriaItems.Add("adm-LinkedMailbox", null);
                }
                if (roomMailboxesEnabled)
                {
                    objectTypesCriteriaItems.Add("adm-RoomMailbox", null);
                }
                if (equipmentMailboxesEnabled)
                {
                    objectTypesCriteriaItems.Add("adm-EquipmentMailbox", null);
                }
            }
        }

        #region Private methods

        /// <summary>
        /// Returns null when users are off, or when the enabled and disabled checkboxes are both
        /// set or both clear, so no account state criterion is produced. Otherwise exactly one is
        /// set. The value is true for disabled only and false for enabled only.
        /// </summary>
        private SimpleCriteriaItem GetCriteriaForEnabledDisabledUser()
        {
            if (!usersSearchEnabled)
            {
                return null;
            }
            if (!disabledUsersSearchEnabled && !enabledUsersSearchEnabled)
            {
                return null;
            }
            if (disabledUsersSearchEnabled && enabledUsersSearchEnabled)
            {
                return null;
            }

            // No Operator is set here, unlike the group type items built in GroupFilterSettings.
            return new SimpleCriteriaItem()
            {
                Property = "adm-SearchAttrAccountDisabled",
                Values =
                {
                    disabledUsersSearchEnabled && !enabledUsersSearchEnabled
                }
            };
        }

        #endregion
    }
}
