/*
 * Holds five flags for Exchange policies: address book, managed folder, retention, role assignment
 * and sharing. Each flag is kept in the base container under its own key. The parameterless
 * constructor passes false to the base and sets none; the JSON constructor passes true and sets
 * all five. MergeWithCore ORs each flag with the matching flag of another instance, so merged
 * flags can only go from false to true.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    public class ExchangePoliciesSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// The address-book key text is the same string used by the general-properties settings;
        /// the two are separate classes with separate properties.
        /// </summary>
        private const string addressBookPolicyEnabledKey = "addressBookPolicyEnabled";
        private const string managedFolderPolicyEnabledKey = "managedFolderPolicyEnabled";
        private const string retentionPolicyEnabledKey = "retentionPolicyEnabled";
        private const string roleAssignmentPolicyEnabledKey = "roleAssignmentPolicyEnabled";
        private const string sharingPolicyEnabledKey = "sharingPolicyEnabled";

        public ExchangePoliciesSettings() : base(false)
        {
        }

        /// <summary>
        /// Newtonsoft.Json binds parameters by name, so their order relative to the key constants
        /// does not matter. A flag missing from the JSON is false.
        /// </summary>
        [JsonConstructor]
        public ExchangePoliciesSettings(
            bool addressBookPolicyEnabled,
            bool managedFolderPolicyEnabled,
            bool retentionPolicyEnabled,
            bool roleAssignmentPolicyEnabled,
            bool sharingPolicyEnabled) : base(true)
        {
            AddressBookPolicyEnabled = addressBookPolicyEnabled;
            ManagedFolderPolicyEnabled = managedFolderPolicyEnabled;
            RetentionPolicyEnabled = retentionPolicyEnabled;
            RoleAssignmentPolicyEnabled = roleAssignmentPolicyEnabled;
            SharingPolicyEnabled = sharingPolicyEnabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // The cast throws InvalidCastException for another container type. For example,
            // RetentionPolicyEnabled false here and true in instance becomes true.
            var i = (ExchangePoliciesSettings)instance;
            ManagedFolderPolicyEnabled |= i.ManagedFolderPolicyEnabled;
            SharingPolicyEnabled |= i.SharingPolicyEnabled;
            RoleAssignmentPolicyEnabled |= i.RoleAssignmentPolicyEnabled;
            RetentionPolicyEnabled |= i.RetentionPolicyEnabled;
            AddressBookPolicyEnabled |= i.AddressBookPolicyEnabled;
        }

        /// <summary>
        /// Each policy flag wraps GetSettings/SetSettings with its key constant. The setter is
        /// private, so only the constructor and MergeWithCore write it.
        /// </summary>
        public bool ManagedFolderPolicyEnabled
        {
            get
            {
                return GetSettings(managedFolderPolicyEnabledKey);
            }
            private set
            {
                SetSettings(managedFolderPolicyEnabledKey, value);
            }
        }

        public bool SharingPolicyEnabled
        {
            get
            {
                return GetSettings(sharingPolicyEnabledKey);
            }
            private set
            {
                SetSettings(sharingPolicyEnabledKey, value);
            }
        }

        public bool RoleAssignmentPolicyEnabled
        {
            get
            {
                return GetSettings(roleAssignmentPolicyEnabledKey);
            }
            private set
            {
                SetSettings(roleAssignmentPolicyEnabledKey, value);
            }
        }

        public bool RetentionPolicyEnabled
        {
            get
            {
                return GetSettings(retentionPolicyEnabledKey);
            }
            private set
            {
                SetSettings(retentionPolicyEnabledKey, value);
            }
        }

        public bool AddressBookPolicyEnabled
        {
            get
            {
                return GetSettings(addressBookPolicyEnabledKey);
            }
            private set
            {
                SetSettings(addressBookPolicyEnabledKey, value);
            }
        }
    }
}
