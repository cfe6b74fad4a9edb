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
    /// <summary>
    /// Client access settings for a mailbox, plus pending add and remove changes to the BelriLor
    /// allowed and blocked device lists.
    /// </summary>
    class CasMailboxPropertySet : PSPropertySet
    {
        #region Property names
        public const string BelriLorEnabledName = "BelriLorEnabled";
        public const string BelriLorMailboxPolicyName = "BelriLorMailboxPolicy";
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
        /// These stay null until first used, so an untouched set costs nothing and counts as no
        /// change.
        /// </summary>
        private HashSet<string> addBelriLorAllowedDeviceIDs;
        private HashSet<string> removeBelriLorAllowedDeviceIDs;
        private HashSet<string> addBelriLorBlockedDeviceIDs;
        private HashSet<string> removeBelriLorBlockedDeviceIDs;        

        #region Constructor
        public CasMailboxPropertySet()
        {
            Properties.Add(BelriLorEnabledName, new PSProperty(BelriLorEnabledName));
            Properties.Add(BelriLorMailboxPolicyName, new PSProperty(BelriLorMailboxPolicyName, StringPSPropertyConverter.Instance));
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
        /// Changes to the device lists are held outside the base property collection, so they have
        /// to be checked here too; otherwise a device-list-only edit would be treated as no
        /// modification.
        /// </summary>
        public override bool ContainsModifications()
        {
            if (base.ContainsModifications())
            {
                return true;
            }

            if (addBelriLorAllowedDeviceIDs != null && addBelriLorAllowedDeviceIDs.Count != 0)
            {
                return true;
            }

            if (removeBelriLorAllowedDeviceIDs != null && removeBelriLorAllowedDeviceIDs.Count > 0)
            {
                return true;
            }

            if (addBelriLorBlockedDeviceIDs != null && addBelriLorBlockedDeviceIDs.Count > 0)
            {
                return true;
            }

            if (removeBelriLorBlockedDeviceIDs != null && removeBelriLorBlockedDeviceIDs.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The device list changes are sent as hashtables with Add and Remove keys, so the shell
        /// edits the list in place instead of replacing it.
        /// </summary>
        public override void ToPSCommandParameters(PSCommand psCommand)
        {
            base.ToPSCommandParameters(psCommand);

            Hashtable allowedDeviceIdsParam = GetBelriLorAllowedDeviceIDs();
            // Null means neither pending set has entries, and then the parameter is left out
            // altogether.
            if (allowedDeviceIdsParam != null)
            {
                psCommand.AddParameter("BelriLorAllowedDeviceIDs", allowedDeviceIdsParam);
            }

            Hashtable blockedDeviceIdsParam = GetBelriLorBlockedDeviceIDs();
            if (blockedDeviceIdsParam != null)
            {
                psCommand.AddParameter("belriLorBlockedDeviceIDs", blockedDeviceIdsParam);
            }
        }
        #endregion
        #region Easy access members
        public bool BelriLorEnabled
        {
            // A missing value reads as false.
            get { return Properties[BelriLorEnabledName].GetValueAsBoolean(false); }
            set { Properties[BelriLorEnabledName].Value = value; }
        }

        public string BelriLorMailboxPolicy
        {
            get { return (string)Properties[BelriLorMailboxPolicyName].Value; }
            set { Properties[BelriLorMailboxPolicyName].Value = value; }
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
        /// A null value reads as the Unknown member; any other value is cast straight to the enum.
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

        #region BelriLor device Ids
        /// <summary>
        /// Created on first use; ids are compared case-insensitively, so "ABC" and "abc" count as
        /// the same device.
        /// </summary>
        private HashSet<string> AddBelriLorAllowedDeviceIDs
        {
            get 
            {
                if (addBelriLorAllowedDeviceIDs == null)
                {
                     addBelriLorAllowedDeviceIDs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }
                return addBelriLorAllowedDeviceIDs; 
            }
        }

        private HashSet<string> RemoveBelriLorAllowedDeviceIDs
        {
            get
            {
                if (removeBelriLorAllowedDeviceIDs == null)
                {
                    removeBelriLorAllowedDeviceIDs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }
                return removeBelriLorAllowedDeviceIDs;
            }
        }

        private HashSet<string> AddBelriLorBlockedDeviceIDs
        {
            get 
            {
                if (addBelriLorBlockedDeviceIDs == null)
                {
                    addBelriLorBlockedDeviceIDs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }
                return addBelriLorBlockedDeviceIDs; 
            }
        }

        private HashSet<string> RemoveBelriLorBlockedDeviceIDs
        {
            get
            {
                if (removeBelriLorBlockedDeviceIDs == null)
                {
                    removeBelriLorBlockedDeviceIDs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }
                return removeBelriLorBlockedDeviceIDs;
            }
        }

        /// <summary>
        /// Adding a device also cancels a pending removal of it, so the same id is never in both
        /// sets and only the latest request is kept.
        /// </summary>
        public void AddBelriLorAllowedDeviceID(string deviceId)
        {
            AddBelriLorAllowedDeviceIDs.Add(deviceId);
            RemoveBelriLorAllowedDeviceIDs.Remove(deviceId);
        }

        /// <summary>
        /// The reverse of AddBelriLorAllowedDeviceID: a pending add of the same id is dropped.
        /// </summary>
        public void RemoveBelriLorAllowedDeviceID(string deviceId)
        {
            RemoveBelriLorAllowedDeviceIDs.Add(deviceId);
            AddBelriLorAllowedDeviceIDs.Remove(deviceId);
        }

        public void AddBelriLorBlockedDeviceID(string deviceId)
        {
            AddBelriLorBlockedDeviceIDs.Add(deviceId);
            RemoveBelriLorBlockedDeviceIDs.Remove(deviceId);
        }

        public void RemoveBelriLorBlockedDeviceID(string deviceId)
        {
            RemoveBelriLorBlockedDeviceIDs.Add(deviceId);
            AddBelriLorBlockedDeviceIDs.Remove(deviceId);
        }
        #endregion

        #endregion

        #region Private methods
        internal Hashtable GetBelriLorAllowedDeviceIDs()
        {
            return ConvetToHashtable(addBelriLorAllowedDeviceIDs, removeBelriLorAllowedDeviceIDs);
        }

        internal Hashtable GetBelriLorBlockedDeviceIDs()
        {
            return ConvetToHashtable(addBelriLorBlockedDeviceIDs, removeBelriLorBlockedDeviceIDs);
        }

        /// <summary>
        /// Returns null when both sets are null or empty. Otherwise it holds only the keys that
        /// have entries; for example, adds {A, B} with no removes give { Add = [A, B] }.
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
