/*
 * Exposes to COM clients, through a dual interface with a fixed GUID, one read-write on/off switch
 * per mailbox feature or client access protocol, plus a read-only nested object for mobile device
 * options.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Settings for which mailbox features and client access options the portal shows.
    /// </summary>
    [ComVisible(true)]
    [Guid("52CCF0A4-6FB8-55A1-B943-1A60C8285C9D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeFeaturesSettings
    {
        bool OutlookWebAppEnabled { get; set; }

        bool ExchangeActiveSyncEnabled { get; set; }

        bool OwaForDevicesEnabled { get; set; }

        bool UnifiedMessagingEnabled { get; set; }

        bool MapiEnabled { get; set; }

        bool Pop3Enabled { get; set; }

        bool ImapEnabled { get; set; }

        bool ArchivingEnabled { get; set; }

        bool OutlookMobileAccessEnabled { get; set; }

        bool UserInitiatedSyncEnabled { get; set; }

        bool UpToDateNotificationsEnabled { get; set; }

        bool RetentionHoldEnabled { get; set; }

        bool LitigationHoldEnabled { get; set; }

        bool MobileDevicesEnabled { get; set; }

        /// <summary>
        /// Only a getter is declared, so mobile device options are changed through the returned
        /// object and never by replacing it; MobileDevicesEnabled above is a separate switch.
        /// </summary>
        IAdmWebUIExchangeMobileDevicesSettings MobileDevicesSettings { get; }
    }
}
