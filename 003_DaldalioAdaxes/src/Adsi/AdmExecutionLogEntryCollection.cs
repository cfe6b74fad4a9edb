/*
 * Keeps an operation's execution log as a list of entries, where each entry may carry nested
 * sub-entries, and answers counting and search questions over that tree. Two pairs of methods
 * persist the log: Serialize and Deserialize use a binary layout built by the private Write and
 * Read, and WriteXml and ReadXml use nested entry elements. Both writers walk any
 * IAdmExecutionLogEntryCollection through its interface. Both readers rebuild AdmExecutionLogEntry
 * objects with their stored ids and append them after any entries the collection already holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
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

        /// <summary>
        /// Searches the sub-entries at every depth, so an approval hold recorded under a nested
        /// entry still counts.
        /// </summary>
        public bool HasSuspendedOperations => HasSubentriesOfType(MessageType.ApprovalRequired, true);

        /// <summary>
        /// Counts matches at all depths: an Error entry with two Error sub-entries gives 3.
        /// Sub-collections are counted through their own GetEntryCount.
        /// </summary>
        public int GetEntryCount(MessageType type)
        {
            int count = 0;
            foreach (IAdmExecutionLogEntry entry in entries)
            {
                if (entry.Type == type)
                {
                    count++;
                }

                if (entry.SubEntries != null)
                {
                    count += entry.SubEntries.GetEntryCount(type);
                }
            }

            return count;
        }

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
                // The same entry objects are passed to target.Add, not copies, so both logs refer
                // to them afterwards.
                target.Add(entry);
            }
        }

        /// <summary>
        /// Adds at most the first <paramref name="count"/> of this log's entries to <paramref name="target"/>.
        /// </summary>
        public void CopyTo(IAdmExecutionLogEntryCollection target, int count)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // Both bounds are checked, so a count of zero or less copies nothing and a count above
            // Count copies every entry. For example, 5 entries with count 3 copy indexes 0 to 2.
            for (int i = 0; i < entries.Count && i < count; i++)
            {
                target.Add(entries[i]);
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

                // Only sub-collections of this concrete type are searched. The loop returns at the
                // first match, so later entries are not visited.
                if (recursive && entry.SubEntries is AdmExecutionLogEntryCollection subEntries &&
                    subEntries.HasSubentriesOfType(type, true))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes the entries, with their sub-entries at any depth, to <paramref name="stream"/>;
        /// <see cref="Deserialize"/> reads them back. The stream is left open.
        /// </summary>
        public void Serialize(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // Passing true for leaveOpen means disposing the writer flushes it without closing the
            // caller's stream, so other data can follow the log.
            using (BinaryWriter writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
            {
                Write(writer, this);
            }
        }

        /// <summary>
        /// Adds the entries that <see cref="Serialize"/> wrote to <paramref name="stream"/>.
        /// </summary>
        public void Deserialize(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // Uses the same UTF-8 encoding as Serialize, so the length-prefixed strings decode to
            // what was written.
            using (BinaryReader reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
            {
                Read(reader, this);
            }
        }

        /// <summary>
        /// Reads the entries that <see cref="WriteXml"/> wrote. The reader stands on the element that
        /// holds them and is left on its end tag (on the element itself when it is empty).
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            if (reader.NodeType != XmlNodeType.Element)
            {
                // The message is the type of the node the reader actually stands on.
                throw new ArgumentException(reader.NodeType.ToString(), nameof(reader));
            }

            // An empty element holds no entries. Returning here leaves the reader on it, which the
            // recursive call for an entry without sub-entries relies on.
            if (reader.IsEmptyElement)
            {
                return;
            }

            // Steps into the content and skips whitespace and comments to reach the first child
            // node.
            reader.Read();
            reader.MoveToContent();
            // Stops at the first node that is not an entry start tag in this namespace, normally
            // the end tag of the holding element, where the reader is left.
            while (reader.IsStartElement(XmlElementEntry, XmlNamespace))
            {
                // The id, errorCode and type attributes are required: a missing one reaches the
                // Guid constructor or int.Parse as null and throws. Message and source stay null
                // when absent, matching WriteXml, which omits them.
                Guid id = new Guid(reader.GetAttribute(XmlAttributeId));
                int errorCode = int.Parse(reader.GetAttribute(XmlAttributeErrorCode), CultureInfo.InvariantCulture);
                MessageType type = (MessageType)int.Parse(reader.GetAttribute(XmlAttributeType), CultureInfo.InvariantCulture);
                string message = reader.GetAttribute(XmlAttributeMessage);
                string source = reader.GetAttribute(XmlAttributeSource);
                AdmExecutionLogEntry entry = new AdmExecutionLogEntry(id, errorCode, type, message, source);
                // The entry's own element holds its sub-entries.
                entry.SubEntries.ReadXml(reader);
                // After the recursive call the reader is on this entry's end tag, or on the entry
                // itself when it is empty. One more read moves it to the next sibling.
                reader.Read();
                reader.MoveToContent();
                Add(entry);
            }
        }

        /// <summary>
        /// Writes the entries, with their sub-entries at any depth, into the element the caller has
        /// opened; <see cref="ReadXml"/> reads them back.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            WriteXml(writer, this);
        }

        /// <summary>
        /// Takes the interface so that it can recurse into the sub-entries of any implementation.
        /// </summary>
        private static void WriteXml(XmlWriter writer, IAdmExecutionLogEntryCollection collection)
        {
            foreach (IAdmExecutionLogEntry entry in collection)
            {
                AdmExecutionLogEntry admEntry = entry as AdmExecutionLogEntry;
                writer.WriteStartElement(XmlElementEntry, XmlNamespace);
                // Entries of another implementation expose no id or error code, so a fresh GUID
                // and 0 are written. A later ReadXml gives such an entry that new id.
                writer.WriteAttributeString(XmlAttributeId, (admEntry != null ? admEntry.Id : Guid.NewGuid()).ToString());
                writer.WriteAttributeString(XmlAttributeErrorCode, (admEntry != null ? admEntry.ErrorCode : 0).ToString(CultureInfo.InvariantCulture));
                // The enum is stored as its integer value, and ReadXml casts it back.
                writer.WriteAttributeString(XmlAttributeType, ((int)entry.Type).ToString(CultureInfo.InvariantCulture));
                // A null message or source is written as a missing attribute, not as an empty
                // string, so ReadXml restores null.
                if (entry.Message != null)
                {
                    writer.WriteAttributeString(XmlAttributeMessage, entry.Message);
                }
                if (entry.Source != null)
                {
                    writer.WriteAttributeString(XmlAttributeSource, entry.Source);
                }
                if (entry.SubEntries != null)
                {
                    WriteXml(writer, entry.SubEntries);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// ReadXml's IsStartElement check matches entries only in this namespace, so both sides
        /// must use the same names.
        /// </summary>
        private const string XmlNamespace = "http://daldalio.com/adaxes";
        private const string XmlElementEntry = "entry";
        private const string XmlAttributeId = "id";
        private const string XmlAttributeErrorCode = "errorCode";
        private const string XmlAttributeType = "type";
        private const string XmlAttributeMessage = "message";
        private const string XmlAttributeSource = "source";

        private static void Write(BinaryWriter writer, IAdmExecutionLogEntryCollection collection)
        {
            // Each collection is written as an Int32 count, then for each entry: 16 GUID bytes,
            // the Int32 error code, the Int32 type, the message and the source, then the
            // sub-entries as a nested collection. For example, one entry with message "ok", no
            // source and no sub-entries takes 4+16+4+4+(1+1+2)+1+4 = 37 bytes.
            writer.Write(collection.Count);
            foreach (IAdmExecutionLogEntry entry in collection)
            {
                AdmExecutionLogEntry admEntry = entry as AdmExecutionLogEntry;
                writer.Write((admEntry != null ? admEntry.Id : Guid.NewGuid()).ToByteArray());
                writer.Write(admEntry != null ? admEntry.ErrorCode : 0);
                writer.Write((int)entry.Type);
                WriteString(writer, entry.Message);
                WriteString(writer, entry.Source);
                IAdmExecutionLogEntryCollection subEntries = entry.SubEntries;
                if (subEntries != null)
                {
                    Write(writer, subEntries);
                }
                else
                {
                    // Writes an empty nested collection, because Read always expects a sub-entry
                    // count after every entry.
                    writer.Write(0);
                }
            }
        }

        private static void Read(BinaryReader reader, AdmExecutionLogEntryCollection target)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // The 16 bytes from ToByteArray give back the same GUID through this constructor.
                Guid id = new Guid(reader.ReadBytes(16));
                int errorCode = reader.ReadInt32();
                MessageType type = (MessageType)reader.ReadInt32();
                string message = ReadString(reader);
                string source = ReadString(reader);
                AdmExecutionLogEntry entry = new AdmExecutionLogEntry(id, errorCode, type, message, source);
                // Always recursed, matching the count that Write puts after every entry.
                Read(reader, entry.SubEntries);
                target.Add(entry);
            }
        }

        private static void WriteString(BinaryWriter writer, string value)
        {
            // The flag keeps null apart from an empty string, since BinaryWriter cannot write a
            // null string.
            writer.Write(value != null);
            if (value != null)
            {
                writer.Write(value);
            }
        }

        private static string ReadString(BinaryReader reader)
        {
            return reader.ReadBoolean() ? reader.ReadString() : null;
        }

        /// <summary>
        /// Enumerates only the top-level entries, as objects that callers cast to
        /// IAdmExecutionLogEntry.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        /// <summary>
        /// Keeps insertion order. Every entry arrives through Add, which rejects null, so no
        /// element is null.
        /// </summary>
        private readonly List<IAdmExecutionLogEntry> entries = new List<IAdmExecutionLogEntry>();
    }
}
