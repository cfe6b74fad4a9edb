/*
 * Declares the dual COM interface for a Web interface operation that bundles several Exchange
 * tasks, each switched on by its own boolean. Create mailbox, move mailbox and edit Exchange
 * properties also each carry a settings object. The move and edit settings types are shared with
 * IAdmWebUIMoveMailboxOperation and IAdmWebUIExchangePropertiesSection.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface Exchange tasks operation.
    /// </summary>
    [ComVisible(true)]
    [Guid("84F855C7-4727-54A7-B9B4-A00433FA8716")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeTasksOperation : IAdmWebUIOperation2
    {
        bool CreateMailboxEnabled { get; set; }

        /// <summary>
        /// Stored apart from CreateMailboxEnabled, so the settings keep their values while the flag
        /// changes.
        /// </summary>
        IAdmWebUICreateExchangeMailboxSettings CreateMailboxSettings { get; set; }

        bool MoveMailboxEnabled { get; set; }

        /// <summary>
        /// Same type as IAdmWebUIMoveMailboxOperation.MoveMailboxSettings.
        /// </summary>
        IAdmWebUIMoveExchangeMailboxSettings MoveMailboxSettings { get; set; }

        bool DeleteMailboxEnabled { get; set; }

        bool DeleteEMailAddressEnabled { get; set; }

        bool EstablishEMailAddressEnabled { get; set; }

        bool RemoveExchangeAttributesEnabled { get; set; }

        bool EstablishEMailAddressOnGroupEnabled { get; set; }

        bool EditExchangePropertiesEnabled { get; set; }

        /// <summary>
        /// Same type as IAdmWebUIExchangePropertiesSection.Parameters.
        /// </summary>
        IAdmWebUIExchangePropertiesSettings EditExchangePropertiesSettings { get; set; }
    }
}
