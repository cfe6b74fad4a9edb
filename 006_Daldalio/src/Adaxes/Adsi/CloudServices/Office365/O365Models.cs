/*
 * Holds Office 365 user account data as read-only value objects: the object id and temporary
 * password for a new account, the immutable id, user principal name and display name used to
 * create one on top of the update properties it inherits, and a snapshot of an existing account.
 * The account snapshot starts with an empty license list that callers fill through Licenses, and
 * HasLicenseWithExchange then scans those licenses against the ignore list from the shared
 * configuration settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Pairs the object id with the temporary password; both are set once in the constructor and
    /// can only be read afterwards.
    /// </summary>
    internal class NewO365UserAccountInfo
    {
        private Guid objectId;
        private string tempPassword;

        public NewO365UserAccountInfo(Guid objectId, string tempPassword)
        {
            this.objectId = objectId;
            this.tempPassword = tempPassword;
        }

        public Guid ObjectId
        {
            get { return objectId; }
        }

        public string TempPassword
        {
            get { return tempPassword; }
        }
    }


    internal class CreateO365UserAccountProperties : UpdateO365UserAccountProperties
    {
        private string immutableId;
        private string userPrincipalName;
        private string displayName;

        public CreateO365UserAccountProperties(string immutableId, string userPrincipalName, string displayName)
        {
            this.immutableId = immutableId;
            this.userPrincipalName = userPrincipalName;
            this.displayName = displayName;
        }

        public string ImmutableId
        {
            get { return immutableId; }
        }

        public string UserPrincipalName
        {
            get { return userPrincipalName; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }
    }


    internal class O365AccountInfo
    {
        private string userPrincipalName;
        private Guid objectId;
        private string location;
        /// <summary>
        /// Created empty in the constructor and never replaced, so callers add licenses through the
        /// Licenses property, which hands out this same list.
        /// </summary>
        private List<O365UserLicense> licenses;
        private bool blocked;
        private string immutableId;
        /// <summary>
        /// Null when the constructor receives no sync time.
        /// </summary>
        private DateTime? lastDirSyncTime;

        public O365AccountInfo(string userPrincipalName, Guid objectId, string location, bool blocked, string immutableId, DateTime? lastDirSyncTime)
        {
            this.userPrincipalName = userPrincipalName;
            this.objectId = objectId;
            this.immutableId = immutableId;
            this.location = location;
            this.blocked = blocked;
            this.lastDirSyncTime = lastDirSyncTime;
            this.licenses = new List<O365UserLicense>();
        }

        public string UserPrincipalName
        {
            get { return userPrincipalName; }
        }

        public Guid ObjectId
        {
            get { return objectId; }
        }

        public IList<O365UserLicense> Licenses
        {
            get { return licenses; }
        }

        public string ImmutableId
        {
            get { return immutableId; }
        }

        public string Location
        {
            get { return location; }
        }

        public bool Blocked
        {
            get { return blocked; }
        }

        public DateTime? LastDirSyncTime
        {
            get { return lastDirSyncTime; }
        }

        /// <summary>
        /// Stops at the first license that has a service both enabled and accepted by
        /// IsExchangeService with the ignore list; with no licenses, or none matching, it returns
        /// false.
        /// </summary>
        public bool HasLicenseWithExchange()
        {
            // Read once per call so every service check in the loop uses the same list.
            IList<string> ignoredServices = O365ConfigurationSettings.Instance.IgnoreExchangeServices;

            foreach (O365UserLicense licenseInfo in licenses)
            {
                if (licenseInfo.Services.Any(x => x.Enabled && x.IsExchangeService(ignoredServices)))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
