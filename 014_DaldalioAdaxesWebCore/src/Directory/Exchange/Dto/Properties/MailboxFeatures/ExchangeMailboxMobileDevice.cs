using System;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents a container for properties of the Exchange mobile device retrieved by 'Get-MobileDevice' cmdlet.
	/// </summary>
	public class ExchangeMailboxMobileDevice
	{
		/// <summary>
		/// Gets or sets the device identifier.
		/// </summary>
		/// <value>
		/// A <see langword="string"/>, identifying the device.
		/// </value>
		public string DeviceId
		{
			get { return deviceId; }
			set { deviceId = value; }
		}

		/// <summary>
		/// Gets or sets the type of the mobile device.
		/// </summary>
		/// <value>
		/// A <see langword="string"/>, specifying the type of the mobile device.
		/// </value>
		public string DeviceType
		{
			get { return deviceType; }
			set { deviceType = value; }
		}

		/// <summary>
		/// Gets or sets the friendly name of the device.
		/// </summary>
		/// <value>
		/// A <see langword="string"/> that represents the friendly name of the device.
		/// </value>
		public string DeviceFriendlyName
		{
			get { return deviceFriendlyName; }
			set { deviceFriendlyName = value; }
		}

		/// <summary>
		/// Gets or sets the name of the device model.
		/// </summary>
		/// <value>
		/// A <see langword="string"/> that represents the name of the device model.
		/// </value>
		public string DeviceModel
		{
			get { return deviceModel; }
			set { deviceModel = value; }
		}

		/// <summary>
		/// Gets or sets the assigned telephone number of the device.
		/// </summary>
		/// <value>
		/// A <see langword="string"/>, specifying the assigned telephone number of the device.
		/// </value>
		public string DevicePhoneNumber
		{
			get { return devicePhoneNumber; }
			set { devicePhoneNumber = value; }
		}

		/// <summary>
		/// Gets or sets device's mobile operator.
		/// </summary>
		/// <value>
		/// A <see langword="string"/>, specifying the mobile operator to whom the service subscription of the device
		/// is registered.
		/// </value>
		public string DeviceMobileOperator
		{
			get { return deviceMobileOperator; }
			set { deviceMobileOperator = value; }
		}

		/// <summary>
		/// Gets or sets the International Mobile Equipment Identifier of the device.
		/// </summary>
		/// <value>
		/// A <see langword="string"/>, specifying the IMEI of the device.
		/// </value>
		public string DeviceImei
		{
			get { return deviceImei; }
			set { deviceImei = value; }
		}

		/// <summary>
		/// Gets or sets the operating system of the device.
		/// </summary>
		/// <value>
		/// A <see langword="string"/>, specifying the operating system that runs on the device.
		/// </value>
		public string DeviceOS
		{
			get { return deviceOS; }
			set { deviceOS = value; }
		}

		/// <summary>
		/// Gets or sets the localization information (culture settings) of the operating system.
		/// </summary>
		/// <value>
		/// A <see langword="string"/> that represents the localization information of the operating system.
		/// </value>
		public string DeviceOSLanguage
		{
			get { return deviceOSLanguage; }
			set { deviceOSLanguage = value; }
		}

		/// <summary>
		/// Gets or sets the user agent associated with the device.
		/// </summary>
		/// <value>
		/// A <see langword="string"/>, specifying the user agent associated with the device.
		/// </value>
		public string DeviceUserAgent
		{
			get { return deviceUserAgent; }
			set { deviceUserAgent = value; }
		}

		/// <summary>
		/// Gets or sets the name of the Exchange ActiveSync policy applied to the mobile device.
		/// </summary>
		/// <value>
		/// A <see langword="string"/> that represents the name of the Exchange ActiveSync policy applied to the mobile
		/// device.
		/// </value>
		public string DevicePolicyApplied
		{
			get { return devicePolicyApplied; }
			set { devicePolicyApplied = value; }
		}

		/// <summary>
		/// Gets or sets the status that indicates if the policy settings were successfully applied to the device.
		/// </summary>
		/// <value>
		/// An <see cref="ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM"/> value, specifying the status that represents the
		/// policy application on the device.
		/// </value>
		public ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM DevicePolicyApplicationStatus
		{
			get { return devicePolicyApplicationStatus; }
			set { devicePolicyApplicationStatus = value; }
		}

		/// <summary>
		/// Gets or sets a timestamp that indicates the last time the mobile device received the recent policy settings.
		/// </summary>
		/// <value>
		/// A timestamp that indicates the last time the mobile device received the recent policy settings
		/// </value>
		public DateTime LastPolicyUpdateTime
		{
			get { return lastPolicyUpdateTime; }
			set { lastPolicyUpdateTime = value; }
		}

		/// <summary>
		/// Gets or sets the client type of the ActiveSync client.
		/// </summary>
		/// <value>
		/// A <see langword="string"/> that represents the client type of the ActiveSync client.
		/// </value>
		public string ClientType
		{
			get { return clientType; }
			set { clientType = value; }
		}

		/// <summary>
		/// Gets or sets the client version of the ActiveSync client.
		/// </summary>
		/// <value>
		/// A <see langword="string"/> that represents  the client version of the ActiveSync client.
		/// </value>
		public string ClientVersion
		{
			get { return clientVersion; }
			set { clientVersion = value; }
		}

		/// <summary>
		/// Gets or sets the ActiveSync access state for the mobile device.
		/// </summary>
		/// <value>
		/// An <see cref="ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM"/> value, defining the access state for the mobile device.
		/// </value>
		public ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM DeviceAccessState
		{
			get { return deviceAccessState; }
			set { deviceAccessState = value; }
		}

		/// <summary>
		/// Gets or sets the ActiveSync access state for the mobile device that's currently saved in Active Directory.
		/// </summary>
		/// <value>
		/// An <see cref="ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM"/> value, defining the last saved state for the mobile
		/// device.
		/// </value>
		public ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM DeviceAccessStateLastCommitted
		{
			get { return deviceAccessStateLastCommitted; }
			set { deviceAccessStateLastCommitted = value; }
		}

		/// <summary>
		/// Gets or sets the reason for the access state for the mobile device.
		/// </summary>
		/// <value>
		/// An <see cref="ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM"/> value, specifying the reason for the device's
		/// access state.
		/// </value>
		public ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM DeviceAccessStateReason
		{
			get { return deviceAccessStateReason; }
			set { deviceAccessStateReason = value; }
		}

		/// <summary>
		/// Gets or sets the wipe status for the mobile device.
		/// </summary>
		/// <value>
		/// An <see cref="ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM"/> value, defining the wipe status for the mobile device.
		/// </value>
		public ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM WipeStatus
		{
			get { return wipeStatus; }
			set { wipeStatus = value; }
		}

		/// <summary>
		/// Gets or sets the wipe status for the mobile device that's currently saved in Active Directory.
		/// </summary>
		/// <value>
		/// An <see cref="ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM"/> value, defining the last saved wipe status for the mobile
		/// device.
		/// </value>
		public ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM WipeStatusLastCommitted
		{
			get { return wipeStatusLastCommitted; }
			set { wipeStatusLastCommitted = value; }
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the mobile device is waiting for deletion.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the device is waiting for deletion; otherwise, <see langword="false"/>.
		/// </value>
		public bool IsWaitingForDeletion
		{
			get { return isWaitingForDeletion; }
			set { isWaitingForDeletion = value; }
		}

		/// <summary>
		/// Gets or sets a timestamp that indicates when the mobile device first synchronized with the Microsoft Exchange
		/// server.
		/// </summary>
		/// <value>
		/// A timestamp that indicates when the mobile device first synchronized with the Microsoft Exchange server.
		/// </value>
		public DateTime FirstSyncTime
		{
			get { return firstSyncTime; }
			set { firstSyncTime = value; }
		}

		/// <summary>
		/// Gets or sets a timestamp that indicates the last time the mobile device synchronized with the Exchange server
		/// successfully.
		/// </summary>
		/// <value>
		/// A timestamp that indicates the last time the mobile device synchronized with the Exchange server
		/// successfully.
		/// </value>
		public DateTime LastSuccessSync
		{
			get { return lastSuccessSync; }
			set { lastSuccessSync = value; }
		}

		/// <summary>
		/// Gets or sets the number of folders that are synchronized between the server and the mobile device.
		/// </summary>
		/// <value>
		/// A <see langword="int"/>, specifying the amount of folders that have been synchronized between the server
		/// and the mobile device.
		/// </value>
		public int NumberOfFoldersSynced
		{
			get { return numberOfFoldersSynced; }
			set { numberOfFoldersSynced = value; }
		}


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

		private string devicePolicyApplied;

		private ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM devicePolicyApplicationStatus;

		private DateTime lastPolicyUpdateTime;

		private string clientType;

		private string clientVersion;

		private ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM deviceAccessState;

		private ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM deviceAccessStateLastCommitted;

		private ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM deviceAccessStateReason;

		private ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM wipeStatus;

		private ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM wipeStatusLastCommitted;

		private bool isWaitingForDeletion;

		private DateTime firstSyncTime;

		private DateTime lastSuccessSync;

		private int numberOfFoldersSynced;
	}
}
