/*
 * Change-password Web UI action. It adds two get-only members to the base action: a target object
 * selection and a custom message customization.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    [ComVisible(true)]
    [Guid("8449AFB7-2833-59AA-9436-DC25B36582B4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIChangePasswordAction : IAdmWebUIAction
    {
        /// <summary>
        /// The object the action is performed on.
        /// </summary>
        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }

        /// <summary>
        /// Pairs an OverrideDefaults flag with a customized message value.
        /// </summary>
        IAdmWebUICustomMessageCustomization CustomMessageCustomization { get; }
    }
}
