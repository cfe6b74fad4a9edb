using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop
{
    /// <summary>
    /// The outcome of an operation: its name, whether it succeeded and its execution log.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmOperationInfo
    {
        string OperationName { get; set; }

        IAdmExecutionLogEntryCollection ExecutionLog { get; }

        bool OperationSucceeded { get; set; }

        /// <summary>
        /// Resets the log, the name and the outcome.
        /// </summary>
        void Clear();
    }
}
