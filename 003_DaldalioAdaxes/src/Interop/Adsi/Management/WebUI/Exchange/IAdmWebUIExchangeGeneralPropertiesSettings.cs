/*
 * Fifteen read-write flags, one per general mailbox property, on a dual COM interface that
 * IAdmWebUIExchangeGeneralPropertiesSettings2 extends without adding members; dispatch callers
 * bind to these names, so renaming one breaks scripts.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Options for which general mailbox properties the portal shows.
    /// </summary>
    [ComVisible(true)]
    [Guid("3ACA06C5-04FE-58B2-A832-2C360675B0B6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeGeneralPropertiesSettings
    {
        bool AliasEnabled { get; set; }

        bool SimpleDisplayNameEnabled { get; set; }

        bool HideFromExAddressListEnabled { get; set; }

        /// <summary>
        /// Separate from ArchiveDatabaseEnabled, so each database field is switched on its own.
        /// </summary>
        bool MailboxDatabaseEnabled { get; set; }

        bool AdministrativeGroupEnabled { get; set; }

        bool ExpansionServerEnabled { get; set; }

        bool SendOofMsgToOriginatorEnabled { get; set; }

        bool SendDeliveryReportsEnabled { get; set; }

        bool MapiRichTextFormatEnabled { get; set; }

        bool ArchiveDatabaseEnabled { get; set; }

        bool CustomAttributesEnabled { get; set; }

        bool CapacityEnabled { get; set; }

        bool AddressBookPolicyEnabled { get; set; }

        /// <summary>
        /// Paired with LinkedMailboxEnabled; the interface sets no rule between the two.
        /// </summary>
        bool LinkedMasterAccountEnabled { get; set; }

        bool LinkedMailboxEnabled { get; set; }
    }
}
