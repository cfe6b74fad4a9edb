/*
 * Exposes the web UI actions and action groups as read-only collections, and the approvals and
 * requests settings as a replaceable object.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Represents user item actions in the Web Interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("A1794629-FB6E-5120-9C99-319FB7351E65")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIActionsSettings
    {
        IAdmWebUIActionCollection Actions { get; }

        IAdmWebUIActionGroupCollection Groups { get; }

        /// <summary>
        /// Unlike Actions and Groups, this part has a setter, so the whole settings object can be
        /// swapped.
        /// </summary>
        IAdmWebUIMyApprovalsRequestsSettings MyApprovalsRequestsSettings { get; set; }
    }
}
