using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures {
	/// <summary>
	/// Class that describes mobile device that is configured to connect to mailbox via ActiveSync.
	/// </summary>
	public class ExchangeMailboxMobileDevice {
		/// <summary>
		/// This is a plain read-only snapshot: no setter records a change, so nothing here marks a
		/// value for saving.
		/// </summary>
		private string deviceId;
		private string deviceType;
		private string deviceFriendlyName;
		private string deviceModel;
		private string devicePhoneNumber;
		private string deviceMobileOperator;
		private string deviceImei;
		private string deviceOS;
		private string deviceOSLanguage;
		private string deviceUserAgent;
		private ActiveSyncMailboxPolicy devicePolicyApplied;
		private ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM devicePolicyApplicationStatus;
		/// <summary>
		/// DateTime fields default to DateTime.MinValue when no time was set; they are not
		/// nullable.
		/// </summary>
		private DateTime lastPolicyUpdateTime;
		private string clientType;
		private string clientVersion;
		private ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM deviceAccessState;
		/// <summary>
		/// The LastCommitted fields sit beside the current access state and wipe status, so the two
		/// can differ when a change is pending.
		/// </summary>
		private ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM deviceAccessStateLastCommitted;
		private ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM deviceAccessStateReason;
		private ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM wipeStatus;
		private ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM wipeStatusLastCommitted;
		private bool isWaitingForDeletion;
		private DateTime firstSyncTime;
		private DateTime lastSuccessSync;
		private int numberOfFoldersSynced;

		/// <summary>
		/// Identifier of the mobile device.
		/// </summary>
		public string DeviceId {
			get { return deviceId; }
			set { deviceId = value; }
		}

		/// <summary>
		/// Type of the mobile device.
		/// </summary>
		public string DeviceType {
			get { return deviceType; }
			set { deviceType = value; }
		}

		/// <summary>
		/// User-friendly name of the mobile device.
		/// </summary>
		public string DeviceFriendlyName {
			get { return deviceFriendlyName; }
			set { deviceFriendlyName = value; }
		}

		/// <summary>
		/// Model of the mobile device.
		/// </summary>
		public string DeviceModel {
			get { return deviceModel; }
			set { deviceModel = value; }
		}

		/// <summary>
		/// Phone number of the mobile device.
		/// </summary>
		public string DevicePhoneNumber {
			get { return devicePhoneNumber; }
			set { devicePhoneNumber = value; }
		}
	
		/// <summary>
		/// Mobile operator associated with the mobile device. 
		/// </summary>
		public string DeviceMobileOperator {
			get { return deviceMobileOperator; }
			set { deviceMobileOperator = value; }
		}

		/// <summary>
		/// International Mobile Station Equipment Identity of the mobile device.
		/// </summary>
		public string DeviceImei {
			get { return deviceImei; }
			set { deviceImei = value; }
		}

		/// <summary>
		/// Platform of the mobile device.
		/// </summary>
		public string DeviceOS {
			get { return deviceOS; }
			set { deviceOS = value; }
		}

		/// <summary>
		/// Language settings of the mobile device.
		/// </summary>
		public string DeviceOSLanguage {
			get { return deviceOSLanguage; }
			set { deviceOSLanguage = value; }
		}

		/// <summary>
		/// The user agent string of user who is using a mobile device.
		/// </summary>
		public string DeviceUserAgent {
			get { return deviceUserAgent; }
			set { deviceUserAgent = value; }
		}

		/// <summary>
		/// Mobile device mailbox policy that is applied to the mobile device.
		/// </summary>
		public ActiveSyncMailboxPolicy DevicePolicyApplied {
			get { return devicePolicyApplied; }
			set { devicePolicyApplied = value; }
		}

		public ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM DevicePolicyApplicationStatus {
			get { return devicePolicyApplicationStatus; }
			set { devicePolicyApplicationStatus = value; }
		}

		public DateTime LastPolicyUpdateTime {
			get { return lastPolicyUpdateTime; }
			set { lastPolicyUpdateTime = value; }
		}

		public string ClientType {
			get { return clientType; }
			set { clientType = value; }
		}

		public string ClientVersion {
			get { return clientVersion; }
			set { clientVersion = value; }
		}

		public ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM DeviceAccessState {
			get { return deviceAccessState; }
			set { deviceAccessState = value; }
		}

		public ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM DeviceAccessStateLastCommitted {
			get { return deviceAccessStateLastCommitted; }
			set { deviceAccessStateLastCommitted = value; }
		}

		public ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM DeviceAccessStateReason {
			get { return deviceAccessStateReason; }
			set { deviceAccessStateReason = value; }
		}

		public ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM WipeStatus {
			get { return wipeStatus; }
			set { wipeStatus = value; }
		}

		public ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM WipeStatusLastCommitted {
			get { return wipeStatusLastCommitted; }
			set { wipeStatusLastCommitted = value; }
		}

		public bool IsWaitingForDeletion {
			get { return isWaitingForDeletion; }
			set { isWaitingForDeletion = value; }
		}

		public DateTime FirstSyncTime {
			get { return firstSyncTime; }
			set { firstSyncTime = value; }
		}

		public DateTime LastSuccessSync {
			get { return lastSuccessSync; }
			set { lastSuccessSync = value; }
		}

		public int NumberOfFoldersSynced {
			get { return numberOfFoldersSynced; }
			set { numberOfFoldersSynced = value; }
		}
	}
}
