/*
 * Groups three get-only sub-settings objects for delivery options, message size limits and sender
 * restrictions; callers edit the returned objects, which cannot be replaced.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Groups the mail flow options.
    /// </summary>
    [ComVisible(true)]
    [Guid("C1429FD9-6489-5EF7-B1CE-EF4D637947ED")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeMailFlowSettings
    {
        IAdmWebUIExchangeDeliveryOptionsSettings DeliveryOptions { get; }

        IAdmWebUIExchangeMessageSizeRestrictionsSettings MessageSizeRestrictions { get; }

        IAdmWebUIExchangeMessageDeliveryRestrictionsSettings MessageDeliveryRestrictions { get; }
    }
}
