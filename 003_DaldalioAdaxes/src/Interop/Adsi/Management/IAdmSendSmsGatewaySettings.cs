using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    /// <summary>
    /// Settings of the gateway SMS messages are sent through; GatewayType tells which derived
    /// interface (e-mail or HTTP) the object also implements.
    /// </summary>
    [ComVisible(true)]
    [Guid("833C1C10-116E-5C2F-8CF5-EC71881B635A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSendSmsGatewaySettings
    {
        ADM_SMSGATEWAYTYPE_ENUM GatewayType { get; }
    }
}
