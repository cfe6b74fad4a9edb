using Daldalio.Adaxes.Interop.Adsi.Management;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents information about one mobile device associated with a mailbox.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("3dd7036c-0152-4863-bf22-a50d1a7ac7f6")]
    public interface IAdmExchangeMobileDevice
    {
        /// <summary>
        /// Gets identity of the device.
        /// </summary>
        string DeviceId { get; }
        /// <summary>
        /// Gets type identifier of the device.
        /// </summary>
        string DeviceType { get; }
        /// <summary>
        /// Gets friendly name of the device.
        /// </summary>
        string DeviceFriendlyName { get; }
        /// <summary>
        /// Gets model of the device.
        /// </summary>
        string DeviceModel { get; }
        /// <summary>
        /// Gets the phone number of the device if it's a mobile phone.
        /// </summary>
        string DevicePhoneNumber { get; }
        /// <summary>
        /// Gets mobile operator name for the device if the device is a mobile phone.
        /// </summary>
        string DeviceMobileOperator { get; }
        /// <summary>
        /// Gets international mobile station equipment identity of the device 
        /// if it's a mobile phone.
        /// </summary>
        string DeviceImei { get; }
        /// <summary>
        /// Gets operating system of the device.
        /// </summary>
        string DeviceOS { get; }
        /// <summary>
        /// Gets language that's set on the device for the operating system user interface.
        /// </summary>
        string DeviceOSLanguage { get; }
        /// <summary>
        /// Gets identification of a device that uses an HTTP protocol. 
        /// </summary>
        /// <remarks>
        /// Browser example: Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; T312461)
        /// </remarks>
        string DeviceUserAgent { get;}
        /// <summary>
        /// Gets mobile phone configuration policy.
        /// </summary>
        IAdmObjectReference DevicePolicyApplied { get; }
        /// <summary>
        /// Gets status of the mobile phone configuration policy on the device.
        /// </summary>
        ADM_MOBILE_DEVICE_POLICY_APPSTATUS_ENUM DevicePolicyApplicationStatus { get;}
        /// <summary>
        /// Gets moment when the device attempted policy update.
        /// </summary>
        DateTime LastPolicyUpdateTime { get;}
        /// <summary>
        /// General mobile phone configuration policy identification.
        /// </summary>
        /// <remarks>
        /// Examples: WM50AppSecurity, WMDevice, HTC_WM50
        /// </remarks>
        string  ClientType { get;}
        /// <summary>
        /// Gets version of the mobile device configuration policy.
        /// </summary>
        string ClientVersion { get;}
        /// <summary>
        /// Gets or sets access state of the device.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM DeviceAccessState { get; set; }
        /// <summary>
        /// Gets access state of the mobile phone as it is stored in Active Directory.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM DeviceAccessStateLastCommitted { get; }
        /// <summary>
        /// Gets reason for the status of the mobile phone as DeviceAccessState.
        /// </summary>
        ADM_MOBILE_DEVICE_ACCESS_STATE_REASON_ENUM DeviceAccessStateReason { get;}
        /// <summary>
        /// Gets or sets wipe status of a remote mobile device. 
        /// </summary>
        ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM WipeStatus { get; set; }
        /// <summary>
        /// Gets wipe status of a remote mobile device as it is stored in Active Directory. 
        /// </summary>
        ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM WipeStatusLastCommitted { get; }
        /// <summary>
        /// Gets or sets whether the device is marked for deletion or not. 
        /// </summary>
        bool IsWaitingForDeletion { get; set; }
        /// <summary>
        /// Gets the date and time of the first synchronization of the device.
        /// </summary>
        DateTime FirstSyncTime { get;}
        /// <summary>
        /// Gets the date and time of the last successful synchronization of the device.
        /// </summary>
        DateTime LastSuccessSync { get;}
        /// <summary>
        /// Gets the number of folders that have been synchronized with the device.
        /// </summary>
        int NumberOfFoldersSynced { get;}
        /// <summary>
        /// Resets the device access state to be determined by the installed mobile phone configuration policy version on the device.
        /// </summary>
        void ResetDeviceAccessState();
        /// <summary>
        /// Resets the device wipe status to <see cref="ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_DW_WIPE_STATUS_NONE"/>. 
        /// </summary>
        void ResetWipeStatus();
    }
}
