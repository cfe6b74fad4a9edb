/*
 * Groups a recipient's mail flow settings into four sub-objects: delivery options, delivery
 * restrictions, moderation and size limits. None has a setter, so settings change on the returned
 * object, as IAdmExchangeMessageSizeRestrictions allows.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// The mail flow settings of an Exchange recipient.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailFlowSettings
    {
        IAdmExchangeDeliveryOptions DeliveryOptions { get; }

        IAdmExchangeMessageDeliveryRestrictions MessageDeliveryRestrictions { get; }

        IAdmExchangeMessageModeration MessageModeration { get; }

        IAdmExchangeMessageSizeRestrictions MessageSizeRestrictions { get; }
    }
}
