/*
 * Combines an access control mode with two arrays of object references, one of allowed items and
 * one of denied items.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Represents access control settings for users.
    /// </summary>
    [ComVisible(true)]
    [Guid("DF78E773-D350-5C50-A656-02EB102DF381")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIAccessControlSettings
    {
        ADM_WEBUI_ACCESSCONTROLTYPE_ENUM AccessControlType { get; set; }

        /// <summary>
        /// The interface does not say how the mode uses these two lists, or which list wins when an
        /// item appears in both.
        /// </summary>
        IAdmObjectReference[] AllowedSpecificItems { get; set; }

        IAdmObjectReference[] DeniedSpecificItems { get; set; }
    }
}
