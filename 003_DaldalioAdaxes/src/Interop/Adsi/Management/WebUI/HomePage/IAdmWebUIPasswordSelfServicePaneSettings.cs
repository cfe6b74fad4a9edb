/*
 * Holds one switch for the password self-service pane and a method with no parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    /// Represents the Password Self-Service register component settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("819F2422-1FE0-519A-82C9-768BF2B936B7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIPasswordSelfServicePaneSettings
    {
        bool DisableDisenroll { get; set; }

        /// <summary>
        /// It takes and returns nothing, so a caller learns only whether the call through this
        /// interface succeeds.
        /// </summary>
        void PingIAdmWebUIPasswordSelfServicePaneSettings();
    }
}
