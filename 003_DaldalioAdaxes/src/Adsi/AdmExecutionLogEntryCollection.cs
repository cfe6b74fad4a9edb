using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The execution log of an operation: its entries in the order they were added.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public class AdmExecutionLogEntryCollection : IAdmExecutionLogEntryCollection
    {
        public int Count => entries.Count;

        public IAdmExecutionLogEntry this[int index] => entries[index];

        /// <summary>
        /// The first entry of type <see cref="MessageType.Error"/>, or null if there is none.
        /// </summary>
        public IAdmExecutionLogEntry FirstErrorEntry => entries.Find(entry => entry.Type == MessageType.Error);

        public void Add(IAdmExecutionLogEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException(nameof(entry));
            }

            entries.Add(entry);
        }

        public void Clear()
        {
            entries.Clear();
        }

        /// <summary>
        /// Adds this log's entries to <paramref name="target"/>.
        /// </summary>
        public void CopyTo(IAdmExecutionLogEntryCollection target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            foreach (IAdmExecutionLogEntry entry in entries)
            {
                target.Add(entry);
            }
        }

        /// <summary>
        /// Whether an entry of the given type is here; with <paramref name="recursive"/>, at any depth
        /// of the sub-entries too.
        /// </summary>
        public bool HasSubentriesOfType(MessageType type, bool recursive)
        {
            foreach (IAdmExecutionLogEntry entry in entries)
            {
                if (entry.Type == type)
                {
                    return true;
                }

                if (recursive && entry.SubEntries is AdmExecutionLogEntryCollection subEntries &&
                    subEntries.HasSubentriesOfType(type, true))
                {
                    return true;
                }
            }

            return false;
        }

        public IEnumerator GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        private readonly List<IAdmExecutionLogEntry> entries = new List<IAdmExecutionLogEntry>();
    }
}
