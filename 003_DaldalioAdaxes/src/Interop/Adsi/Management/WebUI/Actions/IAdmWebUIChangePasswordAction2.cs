/*
 * Second version of the change-password action, reached by casting. It adds the parameter
 * customization and a no-argument ping.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    [ComVisible(true)]
    [Guid("38CD863C-0A9E-5C2C-B7AA-46C8CA1D6890")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIChangePasswordAction2 : IAdmWebUIChangePasswordAction
    {
        /// <summary>
        /// Pairs OverrideDefaults with customized change-password settings.
        /// </summary>
        IAdmWebUIChangePasswordSettingsCustomization ParametersCustomization { get; }

        void PingAdmWebUIChangePasswordAction2();
    }
}
