/*
 * Root that hands out three get-only sub-settings objects for policies, features and mail flow, so
 * changes go through the returned objects.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// The root of the mailbox feature settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("8E4BA843-7D01-57EB-B5BB-8E4BBFF13CAD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeMailboxFeaturesSettings
    {
        IAdmWebUIExchangePoliciesSettings Policies { get; }

        IAdmWebUIExchangeFeaturesSettings Features { get; }

        /// <summary>
        /// Leads on to delivery, size and delivery-restriction settings.
        /// </summary>
        IAdmWebUIExchangeMailFlowSettings MailFlowSettings { get; }
    }
}
