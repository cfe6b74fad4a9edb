/*
 * Declares the dual COM interface for a Web interface operation bound to one custom command. It
 * extends IAdmWebUIOperation directly, not IAdmWebUIOperation2, and adds the command's identifier.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface custom command operation.
    /// </summary>
    [ComVisible(true)]
    [Guid("8F545435-313F-563E-8CAC-F791C4DC4905")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICustomCommandOperation : IAdmWebUIOperation
    {
        /// <summary>
        /// IAdmWebUICustomCommandOperationCollection.GetItem looks operations up by a string passed
        /// as customCommandIdArg.
        /// </summary>
        string CustomCommandId { get; set; }
    }
}
