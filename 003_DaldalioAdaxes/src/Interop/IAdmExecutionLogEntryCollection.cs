using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace Daldalio.Adaxes.Interop
{
    /// <summary>
    /// The messages an operation left: errors, warnings and information, each with its own sub-entries.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExecutionLogEntryCollection : IEnumerable
    {
        int Count { get; }

        /// <summary>
        /// Index runs from zero to Count minus one.
        /// </summary>
        IAdmExecutionLogEntry this[int index] { get; }

        /// <summary>
        /// The first entry of type <see cref="MessageType.Error"/>, or null if there is none.
        /// </summary>
        IAdmExecutionLogEntry FirstErrorEntry { get; }

        void Add([In] IAdmExecutionLogEntry entry);

        void Clear();
    }
}
