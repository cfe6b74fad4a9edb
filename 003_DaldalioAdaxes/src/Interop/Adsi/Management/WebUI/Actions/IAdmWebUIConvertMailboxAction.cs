/*
 * Dual COM interface for an action that adds two members to the base action: a settable conversion
 * mailbox type and a read-only target object selection.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// A home page action that converts a mailbox.
    /// </summary>
    [ComVisible(true)]
    [Guid("97750DB3-1CE2-5B78-A021-33578E849D10")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIConvertMailboxAction : IAdmWebUIAction
    {
        ADM_MAILBOXTYPEFORCONVERSION_ENUM MailboxType { get; set; }

        /// <summary>
        /// This has no setter, so callers change the target through the returned selection object
        /// and cannot replace it.
        /// </summary>
        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
