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

        /// <summary>
        /// The number of entries of the given type, sub-entries at any depth included.
        /// </summary>
        int GetEntryCount([In] MessageType type);

        /// <summary>
        /// Whether an entry at any depth is a suspended operation (one that waits for approval).
        /// </summary>
        bool HasSuspendedOperations { get; }

        void Add([In] IAdmExecutionLogEntry entry);

        void Clear();
    }
}
