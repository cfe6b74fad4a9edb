using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// One message of an operation's execution log: its type, text, source, the error code it
    /// stands for, and the messages nested under it.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public class AdmExecutionLogEntry : IAdmExecutionLogEntry
    {
        public AdmExecutionLogEntry(int errorCode, MessageType type, string message)
            : this(errorCode, type, message, null)
        {
        }

        public AdmExecutionLogEntry(int errorCode, MessageType type, string message, string source)
            : this(Guid.NewGuid(), errorCode, type, message, source)
        {
        }

        /// <summary>
        /// Restores an entry with the id it had when it was written.
        /// </summary>
        internal AdmExecutionLogEntry(Guid id, int errorCode, MessageType type, string message, string source)
        {
            this.id = id;
            this.errorCode = errorCode;
            this.type = type;
            this.message = message;
            this.source = source;
        }

        /// <summary>
        /// Identifies the entry; a sub-command's log is later written under the entry with this id.
        /// </summary>
        public Guid Id => id;

        public int ErrorCode => errorCode;

        /// <summary>
        /// The error code as the HRESULT the entry reports.
        /// </summary>
        public int HResult => errorCode;

        public MessageType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public string Message => message;

        public string Source => source;

        /// <summary>
        /// Whether the entry reports that the operation was suspended until approved (the entry the
        /// approval processor adds when it holds an operation back for approval).
        /// </summary>
        public bool IsSuspendedOperation => type == MessageType.ApprovalRequired;

        /// <summary>
        /// Created lazily, so an entry without sub-entries carries no collection.
        /// </summary>
        public AdmExecutionLogEntryCollection SubEntries
        {
            get
            {
                if (subEntries == null)
                {
                    subEntries = new AdmExecutionLogEntryCollection();
                }

                return subEntries;
            }
        }

        IAdmExecutionLogEntryCollection IAdmExecutionLogEntry.SubEntries => SubEntries;

        /// <summary>
        /// Adds to <paramref name="target"/> a copy of each entry of <paramref name="source"/>,
        /// with the copies of their sub-entries beneath.
        /// </summary>
        public static void CopySubEntries(IAdmExecutionLogEntryCollection source, IAdmExecutionLogEntryCollection target)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            foreach (IAdmExecutionLogEntry entry in source)
            {
                int entryErrorCode = entry is AdmExecutionLogEntry admEntry ? admEntry.ErrorCode : 0;
                AdmExecutionLogEntry copy = new AdmExecutionLogEntry(entryErrorCode, entry.Type, entry.Message, entry.Source);
                if (entry.SubEntries != null)
                {
                    CopySubEntries(entry.SubEntries, copy.SubEntries);
                }

                target.Add(copy);
            }
        }

        public override string ToString()
        {
            return message;
        }

        private readonly Guid id;

        private readonly int errorCode;

        private MessageType type;

        private readonly string message;

        private readonly string source;

        private AdmExecutionLogEntryCollection subEntries;
    }
}
