/*
 * Declares the reset password action as a dual COM interface exposing three read-only sub-objects:
 * parameter customization, custom message customization and the target object selection.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// A home page action that resets a password.
    /// </summary>
    [ComVisible(true)]
    [Guid("D486B76B-632E-5062-8B81-3EA722D2C8E5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIResetPasswordAction : IAdmWebUIAction
    {
        IAdmWebUIResetPasswordSettingsCustomization ParametersCustomization { get; }

        IAdmWebUICustomMessageCustomization CustomMessageCustomization { get; }

        /// <summary>
        /// The same selection type that most actions in this namespace expose.
        /// </summary>
        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
