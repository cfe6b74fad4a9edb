using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop
{
    /// <summary>
    /// One message of an execution log.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExecutionLogEntry
    {
        MessageType Type { get; }

        string Message { get; }

        /// <summary>
        /// What produced the message, for example the name of a business rule; may be null.
        /// </summary>
        string Source { get; }

        /// <summary>
        /// The HRESULT the entry reports (0 for entries that stand for no error).
        /// </summary>
        int HResult { get; }

        IAdmExecutionLogEntryCollection SubEntries { get; }
    }
}
