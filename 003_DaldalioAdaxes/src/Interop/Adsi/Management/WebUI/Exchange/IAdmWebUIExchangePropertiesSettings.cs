/*
 * Splits the Exchange property page settings into eleven parts, each reached through its own
 * getter. No part has a setter, so a caller cannot replace a part through this interface and works
 * with the object each getter returns. IAdmWebUIExchangePropertiesSettings2 derives from it and
 * adds four more parts.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Settings of the Exchange property page, one part per area of the page.
    /// </summary>
    [ComVisible(true)]
    [Guid("507AE9D5-61CE-5A62-A032-2A372B89A736")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangePropertiesSettings
    {
        /// <summary>
        /// The eleven getters fill the first slots that the derived interface inherits, so adding
        /// or moving one here would shift every slot of IAdmWebUIExchangePropertiesSettings2.
        /// </summary>
        IAdmWebUIExchangeGeneralPropertiesSettings General { get; }

        IAdmWebUIExchangeEmailAddressesSettings EmailAddresses { get; }

        IAdmWebUIExchangeMailboxUsageSettings MailboxUsage { get; }

        IAdmWebUIExchangeMailTipSettings MailTip { get; }

        IAdmWebUIExchangeDelegationSettings Delegation { get; }

        IAdmWebUIExchangeMessageDeliveryRestrictionsSettings MessageDeliveryRestrictions { get; }

        IAdmWebUIExchangeMessageApprovalSettings MessageApproval { get; }

        IAdmWebUIExchangeMailFlowSettings MailFlow { get; }

        IAdmWebUIExchangeCalendarSettings Calendar { get; }

        IAdmWebUIExchangeAutomaticRepliesSettings AutomaticReplies { get; }

        IAdmWebUIExchangeMailboxFeaturesSettings MailboxFeatures { get; }
    }
}
