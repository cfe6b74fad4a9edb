/*
 * Carries mailbox settings for ActiveSync, OWA, IMAP, POP and MAPI as PowerShell command
 * parameters. Scalar settings live in the inherited Properties collection. ActiveSync allowed and
 * blocked device IDs are tracked as pending additions and removals in four lazily created sets,
 * and the public Add/Remove methods keep each ID in at most one set of a pair.
 * ContainsModifications reports a change when the base set or any of the four sets has entries.
 * ToPSCommandParameters emits the base parameters, then one hashtable of Add/Remove arrays for
 * each device list with pending changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;
using PSProperty = Daldalio.Adaxes.Adsi.PowerShell.PSProperty;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using PSPropertySet = Daldalio.Adaxes.Adsi.PowerShell.PSPropertySet;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    class CasMailboxPropertySet : PSPropertySet
    {
        #region Property names
        public const string ActiveSyncEnabledName = "ActiveSyncEnabled";
        public const string ActiveSyncMailboxPolicyName = "ActiveSyncMailboxPolicy";
        public const string OwaEnabledName = "OwaEnabled";
        public const string OwaMailboxPolicyName = "OwaMailboxPolicy";
        public const string ImapEnabledName = "ImapEnabled";
        public const string ImapUseProtocolDefaultsName = "ImapUseProtocolDefaults";
        public const string ImapMessagesRetrievalMimeFormatName = "ImapMessagesRetrievalMimeFormat";
        public const string PopEnabledName = "PopEnabled";
        public const string PopUseProtocolDefaultsName = "PopUseProtocolDefaults";
        public const string PopMessagesRetrievalMimeFormatName = "PopMessagesRetrievalMimeFormat";
        public const string MapiEnabledName = "MapiEnabled";
        public const string OwaForDevicesEnabledName = "OWAforDevicesEnabled";
        #endregion

        /// <summary>
        /// Pending device-ID changes, one set per list and direction. These fields stay null until
        /// first touched through the private properties below, so any code that reads the fields
        /// directly must handle null, as ContainsModifications and ConvetToHashtable do.
        /// </summary>
        private HashSet<string> addActiveSyncAllowedDeviceIDs;
        private HashSet<string> removeActiveSyncAllowedDeviceIDs;
        private HashSet<string> addActiveSyncBlockedDeviceIDs;
        private HashSet<string> removeActiveSyncBlockedDeviceIDs;        

        #region Constructor
        public CasMailboxPropertySet()
        {
            Properties.Add(ActiveSyncEnabledName, new PSProperty(ActiveSyncEnabledName));
            Properties.Add(ActiveSyncMailboxPolicyName, new PSProperty(ActiveSyncMailboxPolicyName, StringPSPropertyConverter.Instance));
            Properties.Add(OwaEnabledName, new PSProperty(OwaEnabledName));
            Properties.Add(OwaMailboxPolicyName, new PSProperty(OwaMailboxPolicyName, StringPSPropertyConverter.Instance));
            Properties.Add(ImapEnabledName, new PSProperty(ImapEnabledName));
            Properties.Add(ImapUseProtocolDefaultsName, new PSProperty(ImapUseProtocolDefaultsName));
            Properties.Add(ImapMessagesRetrievalMimeFormatName, new PSProperty(ImapMessagesRetrievalMimeFormatName, MessagesRetrievalMimeFormatPSPropertyConverter.Instance));
            Properties.Add(PopEnabledName, new PSProperty(PopEnabledName));
            Properties.Add(PopUseProtocolDefaultsName, new PSProperty(PopUseProtocolDefaultsName));
            Properties.Add(PopMessagesRetrievalMimeFormatName, new PSProperty(PopMessagesRetrievalMimeFormatName, MessagesRetrievalMimeFormatPSPropertyConverter.Instance));
            Properties.Add(MapiEnabledName, new PSProperty(MapiEnabledName));
            Properties.Add(OwaForDevicesEnabledName, new PSProperty(OwaForDevicesEnabledName));
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Returns true as soon as the base set reports a change or any device-ID set holds an
        /// entry. A set that exists but is empty does not count. For example,
        /// AddActiveSyncAllowedDeviceID creates the removal set as a side effect, but that empty
        /// set is ignored here.
        /// </summary>
        public override bool ContainsModifications()
        {
            if (base.ContainsModifications())
            {
                return true;
            }

            // The fields are read directly rather than through the lazy properties, so this check
            // never creates a set.
            if (addActiveSyncAllowedDeviceIDs != null && addActiveSyncAllowedDeviceIDs.Count != 0)
            {
                return true;
            }

            if (removeActiveSyncAllowedDeviceIDs != null && removeActiveSyncAllowedDeviceIDs.Count > 0)
            {
                return true;
            }

            if (addActiveSyncBlockedDeviceIDs != null && addActiveSyncBlockedDeviceIDs.Count > 0)
            {
                return true;
            }

            if (removeActiveSyncBlockedDeviceIDs != null && removeActiveSyncBlockedDeviceIDs.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds the base parameters first, then one hashtable for each device-ID list. A list with
        /// no pending changes yields null, and its parameter is left out entirely rather than sent
        /// empty.
        /// </summary>
        public override void ToPSCommandParameters(PSCommand psCommand)
        {
            base.ToPSCommandParameters(psCommand);

            Hashtable allowedDeviceIdsParam = GetActiveSyncAllowedDeviceIDs();
            if (allowedDeviceIdsParam != null)
            {
                psCommand.AddParameter("ActiveSyncAllowedDeviceIDs", allowedDeviceIdsParam);
            }

            Hashtable blockedDeviceIdsParam = GetActiveSyncBlockedDeviceIDs();
            if (blockedDeviceIdsParam != null)
            {
                // PowerShell matches parameter names without regard to case, so the lowercase
                // first letter here binds like the capitalized name above.
                psCommand.AddParameter("activeSyncBlockedDeviceIDs", blockedDeviceIdsParam);
            }
        }
        #endregion
        #region Easy access members
        public bool ActiveSyncEnabled
        {
            get { return Properties[ActiveSyncEnabledName].GetValueAsBoolean(false); }
            set { Properties[ActiveSyncEnabledName].Value = value; }
        }

        public string ActiveSyncMailboxPolicy
        {
            // A plain cast: a null value returns null, and a non-string value throws
            // InvalidCastException. OwaMailboxPolicy reads its value the same way.
            get { return (string)Properties[ActiveSyncMailboxPolicyName].Value; }
            set { Properties[ActiveSyncMailboxPolicyName].Value = value; }
        }

        public bool OwaEnabled
        {
            get { return Properties[OwaEnabledName].GetValueAsBoolean(false); }
            set { Properties[OwaEnabledName].Value = value; }
        }

        public string OwaMailboxPolicy
        {
            get { return (string)Properties[OwaMailboxPolicyName].Value; }
            set { Properties[OwaMailboxPolicyName].Value = value; }
        }

        public bool ImapEnabled
        {
            get { return Properties[ImapEnabledName].GetValueAsBoolean(false); }
            set { Properties[ImapEnabledName].Value = value; }
        }

        public bool ImapUseProtocolDefaults
        {
            get { return Properties[ImapUseProtocolDefaultsName].GetValueAsBoolean(false); }
            set { Properties[ImapUseProtocolDefaultsName].Value = value; }
        }

        /// <summary>
        /// A null value maps to ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_UNKNOWN, because unboxing null
        /// into the enum would throw. PopMessagesRetrievalMimeFormat follows the same rule.
        /// </summary>
        public ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM ImapMessagesRetrievalMimeFormat
        {
            get 
            {
                object value = Properties[ImapMessagesRetrievalMimeFormatName].Value;
                if (value == null)
                {
                    return ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_UNKNOWN;
                }
                return (ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM)value; 
            }
            set { Properties[ImapMessagesRetrievalMimeFormatName].Value = value; }
        }

        public bool PopEnabled
        {
            get { return Properties[PopEnabledName].GetValueAsBoolean(false); }
            set { Properties[PopEnabledName].Value = value; }
        }

        public bool PopUseProtocolDefaults
        {
            get { return Properties[PopUseProtocolDefaultsName].GetValueAsBoolean(false); }
            set { Properties[PopUseProtocolDefaultsName].Value = value; }
        }

        public ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM PopMessagesRetrievalMimeFormat
        {
            get 
            {
                object value = Properties[PopMessagesRetrievalMimeFormatName].Value;
                if (value == null)
                {
                    return ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_UNKNOWN;
                }
                return (ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM)value; 
            }
            set { Properties[PopMessagesRetrievalMimeFormatName].Value = value; }
        }

        public bool MapiEnabled
        {
            get { return Properties[MapiEnabledName].GetValueAsBoolean(false); }
            set { Properties[MapiEnabledName].Value = value; }
        }

        public bool OwaForDevicesEnabled
        {
            get { return Properties[OwaForDevicesEnabledName].GetValueAsBoolean(false); }
            set { Properties[OwaForDevicesEnabledName].Value = value; }
        }

        #region ActiveSync device Ids
        /// <summary>
        /// Created on first access with OrdinalIgnoreCase, so IDs that differ only in letter case
        /// count as one device. The other three set properties below behave the same way.
        /// </summary>
        private HashSet<string> AddActiveSyncAllowedDeviceIDs
        {
            get 
            {
                if (addActiveSyncAllowedDeviceIDs == null)
                {
                     addActiveSyncAllowedDeviceIDs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }
                return addActiveSyncAllowedDeviceIDs; 
            }
        }

        private HashSet<string> RemoveActiveSyncAllowedDeviceIDs
        {
            get
            {
                if (removeActiveSyncAllowedDeviceIDs == null)
                {
                    removeActiveSyncAllowedDeviceIDs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }
                return removeActiveSyncAllowedDeviceIDs;
            }
        }

        private HashSet<string> AddActiveSyncBlockedDeviceIDs
        {
            get 
            {
                if (addActiveSyncBlockedDeviceIDs == null)
                {
                    addActiveSyncBlockedDeviceIDs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }
                return addActiveSyncBlockedDeviceIDs; 
            }
        }

        private HashSet<string> RemoveActiveSyncBlockedDeviceIDs
        {
            get
            {
                if (removeActiveSyncBlockedDeviceIDs == null)
                {
                    removeActiveSyncBlockedDeviceIDs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }
                return removeActiveSyncBlockedDeviceIDs;
            }
        }

        /// <summary>
        /// Adds the ID to the pending additions and drops it from the pending removals, so the
        /// latest call for an ID wins. For example, RemoveActiveSyncAllowedDeviceID("Dev1")
        /// followed by this call with "DEV1" leaves additions {"DEV1"} and removals empty. Either
        /// call creates both sets of the pair.
        /// </summary>
        public void AddActiveSyncAllowedDeviceID(string deviceId)
        {
            AddActiveSyncAllowedDeviceIDs.Add(deviceId);
            RemoveActiveSyncAllowedDeviceIDs.Remove(deviceId);
        }

        /// <summary>
        /// Mirrors the method above in the opposite direction. The two blocked-list methods below
        /// follow the same add-here, remove-there pattern.
        /// </summary>
        public void RemoveActiveSyncAllowedDeviceID(string deviceId)
        {
            RemoveActiveSyncAllowedDeviceIDs.Add(deviceId);
            AddActiveSyncAllowedDeviceIDs.Remove(deviceId);
        }

        public void AddActiveSyncBlockedDeviceID(string deviceId)
        {
            AddActiveSyncBlockedDeviceIDs.Add(deviceId);
            RemoveActiveSyncBlockedDeviceIDs.Remove(deviceId);
        }

        public void RemoveActiveSyncBlockedDeviceID(string deviceId)
        {
            RemoveActiveSyncBlockedDeviceIDs.Add(deviceId);
            AddActiveSyncBlockedDeviceIDs.Remove(deviceId);
        }
        #endregion

        #endregion

        #region Private methods
        /// <summary>
        /// Returns null when neither allowed-list set has entries, and ToPSCommandParameters then
        /// omits the parameter.
        /// </summary>
        internal Hashtable GetActiveSyncAllowedDeviceIDs()
        {
            return ConvetToHashtable(addActiveSyncAllowedDeviceIDs, removeActiveSyncAllowedDeviceIDs);
        }

        internal Hashtable GetActiveSyncBlockedDeviceIDs()
        {
            return ConvetToHashtable(addActiveSyncBlockedDeviceIDs, removeActiveSyncBlockedDeviceIDs);
        }

        /// <summary>
        /// Produces a hashtable with an "Add" key, a "Remove" key or both, or returns null when
        /// both sets are null or empty. ToArray copies the sets, so later edits to a set do not
        /// change a hashtable already built. HashSet enumeration order is not defined, so element
        /// order in the arrays is not fixed. Example: additions {A, B} and no removals give a table
        /// whose only key is "Add", holding [A, B].
        /// </summary>
        private static Hashtable ConvetToHashtable(HashSet<string> addItems, HashSet<string> removeItems)
        {
            Hashtable result = null;

            if (addItems != null && addItems.Count != 0)
            {
                result = new Hashtable();
                result.Add("Add", addItems.ToArray());
            }

            if (removeItems != null && removeItems.Count != 0)
            {
                // result is still null here when there were no additions, so it is created before
                // the Remove entry is added.
                if (result == null)
                {
                    result = new Hashtable();                    
                }

                result.Add("Remove", removeItems.ToArray());
            }

            return result;
        }
        #endregion
    }
}
