using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents an automation object that contains Exchange parameters of the EnableArchiveMailbox action.
    /// </summary>
    [ComVisible(true),
    Guid("3906041F-BDA4-4F94-8369-05B6C5A7120C"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeEnableArchiveMailboxParams
    {
        /// <summary>
        /// Object that was specified for the Database parameter.
        /// </summary>
        Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference Database
        { get; set; }
    }
}
