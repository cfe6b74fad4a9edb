using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    /// <summary>
    /// Placeholder for a stored gateway type this code does not recognise; it carries no settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("833C1C10-116E-5C2F-8CF5-EC71881B635A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSendSmsGatewaySettings
    {
        ADM_SMSGATEWAYTYPE_ENUM GatewayType { get; }
    }
}
