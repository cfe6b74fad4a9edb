using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Options for the full-access delegation part of the portal.
    /// </summary>
    [ComVisible(true)]
    [Guid("1FB74545-5A81-5649-9515-0E36849D6668")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeFullAccessSettings
    {
        bool DoNotShowDefaultDelegatesEnabled { get; set; }

        bool AllowControlAutoMappingFeatureEnabled { get; set; }
    }
}
