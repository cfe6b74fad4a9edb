/*
 * Describes an SMS gateway that sends messages as e-mail. The four settable strings hold that
 * e-mail's recipient, sender, subject and body, on top of the base gateway settings.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    /// <summary>
    /// Settings for sending SMS through an e-mail gateway.
    /// </summary>
    [ComVisible(true)]
    [Guid("3E13DD92-3E82-55D7-8EF5-928FC854315D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSendSmsEmailGatewaySettings : IAdmSendSmsGatewaySettings
    {
        string To { get; set; }

        string From { get; set; }

        string Subject { get; set; }

        string Body { get; set; }
    }
}
