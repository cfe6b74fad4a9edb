/*
 * Extends the general web UI configuration with password self-service settings, the selection of
 * the target web UI after sign-in, and an initial built-in configuration id.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    [ComVisible(true)]
    [Guid("E47C2FF3-502E-5A26-8352-441E90C878CF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICommonSignInConfiguration : IAdmWebUIConfiguration
    {
        IAdmWebUIPasswordSelfServiceSettings PasswordSelfServiceSettings { get; set; }

        IAdmWebUISignInTargetWebUISelectionSettings SignInTargetWebUISelectionSettings { get; set; }

        /// <summary>
        /// This redeclares InitialBuiltInConfigurationId from IAdmWebUIConfiguration. In C# the new
        /// member hides the inherited one, and as its own COM slot it is reached apart from the
        /// base member.
        /// </summary>
        string InitialBuiltInConfigurationId { get; set; }
    }
}
