/*
 * Describes one mobile device synchronized with a mailbox: its identity and hardware, operating
 * system and client, the applied device policy, access and wipe states, and sync history. Edits go
 * the other way as ExchangeMobileDeviceModsDto. That type finds the device by DeviceId and can
 * change only the access state, the wipe status and the deletion flag.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// A mobile device that synchronizes with a mailbox. DevicePolicyApplied is the display name
    /// of the applied mobile device mailbox policy.
    /// </summary>
    public class ExchangeMobileDeviceDto
    {
        public string DeviceId { get; set; }

        public string DeviceType { get; set; }

        public string DeviceFriendlyName { get; set; }

        public string DeviceModel { get; set; }

        public string DevicePhoneNumber { get; set; }

        public string DeviceMobileOperator { get; set; }

        public string DeviceImei { get; set; }

        public string DeviceOS { get; set; }

        public string DeviceOSLanguage { get; set; }

        public string DeviceUserAgent { get; set; }

        public string DevicePolicyApplied { get; set; }

        public ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM DevicePolicyApplicationStatus { get; set; }

        public DateTime LastPolicyUpdateTime { get; set; }

        public string ClientType { get; set; }

        public string ClientVersion { get; set; }

        /// <summary>
        /// Paired with DeviceAccessStateLastCommitted, so the current and the last committed access
        /// states are kept apart.
        /// </summary>
        public ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM DeviceAccessState { get; set; }

        public ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM DeviceAccessStateLastCommitted { get; set; }

        public ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM DeviceAccessStateReason { get; set; }

        /// <summary>
        /// Kept beside WipeStatusLastCommitted, like the access state pair.
        /// </summary>
        public ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM WipeStatus { get; set; }

        public ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM WipeStatusLastCommitted { get; set; }

        public bool IsWaitingForDeletion { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so a time that was never set reads as DateTime.MinValue.
        /// </summary>
        public DateTime FirstSyncTime { get; set; }

        public DateTime LastSuccessSync { get; set; }

        public int NumberOfFoldersSynced { get; set; }
    }
}
