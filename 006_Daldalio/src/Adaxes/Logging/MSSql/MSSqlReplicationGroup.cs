/*
 * Models a SQL Server replication group as one publisher database plus a set of partner databases,
 * and lets XmlSerializer read and write it through IXmlSerializable. The non-empty constructors
 * also put the publisher into the partner set. WriteXml emits a publisher element followed by one
 * replicationPartner element per set entry. ReadXml rebuilds both fields from those child
 * elements. Equals and GetHashCode compare the publisher and the partner set without regard to
 * order, so two groups built from the same databases in different order are equal.
 */
namespace Daldalio.Adaxes.Logging.MSSql
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// The attribute names the static GetSchema below, which the serializer calls for the type's
    /// schema name; the instance GetSchema returning null is the usual IXmlSerializable convention.
    /// </summary>
    [XmlSchemaProvider("GetSchema")]
    [XmlRoot("replicationGroup", Namespace = XmlSerializationHelper.AdaxesNamespace)]
    internal sealed class MSSqlReplicationGroup : ReplicationGroup, IXmlSerializable
    {
        private MSSqlDatabase publisher;
        private HashSet<MSSqlDatabase> replicationPartners;

        /// <summary>
        /// XsdType is a const, so it already has its value here even though it is declared after
        /// this field.
        /// </summary>
        private static readonly XmlQualifiedName XsdTypeQualifiedName =
                new XmlQualifiedName(XsdType, XmlSerializationHelper.AdaxesNamespace);

        private const string XsdType = "MSSqlReplicationGroup";
        private const string XmlElementPublisher = "publisher";
        private const string XmlElementReplicationPartner = "replicationPartner";

        public MSSqlReplicationGroup()
        {
        }

        public MSSqlReplicationGroup(MSSqlDatabase publisher) : this(publisher, null)
        {
        }

        public MSSqlReplicationGroup(MSSqlDatabase publisher, IEnumerable<MSSqlDatabase> replicationPartners)
        {
            this.publisher = publisher;
            if (replicationPartners == null)
                this.replicationPartners = new HashSet<MSSqlDatabase>();
            else
                this.replicationPartners = new HashSet<MSSqlDatabase>(replicationPartners);

            // The publisher joins the partner set, so GetReplicationPartners and WriteXml include
            // it. If the caller's partners already hold an equal database, the HashSet keeps only
            // one copy.
            this.replicationPartners.Add(publisher);
        }

        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException(nameof(schemas));
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return XsdTypeQualifiedName;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, nameof(reader));
            }

            string parentNodeName = reader.LocalName;
            string parentNodeNamespace = reader.NamespaceURI;
            // The set is reset before the empty-element check, so an empty element yields no
            // partners, while the publisher keeps any value it had before.
            this.replicationPartners = new HashSet<MSSqlDatabase>();

            if (reader.IsEmptyElement)
            {
                return;
            }

            // Steps from the group's start tag onto its first child.
            reader.Read();
            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.LocalName == XmlElementPublisher &&
                    reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace)
                {
                    this.publisher = new MSSqlDatabase();
                    // The nested ReadXml starts on the publisher element; the Read after it moves
                    // the reader on before the loop tests the next node.
                    this.publisher.ReadXml(reader);
                    reader.Read();
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.LocalName == XmlElementReplicationPartner &&
                         reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace)
                {
                    var replPartner = new MSSqlDatabase();
                    replPartner.ReadXml(reader);
                    reader.Read();

                    this.replicationPartners.Add(replPartner);
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.LocalName == parentNodeName &&
                         reader.NamespaceURI == parentNodeNamespace)
                {
                    // Stops on the group's own end tag and leaves the reader there. Whitespace,
                    // comments and unknown elements fall to the branch below, which skips them one
                    // node at a time.
                    break;
                }
                else
                {
                    reader.Read();
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            // The serializer writes the enclosing element itself, so only child elements are
            // written here. Because the publisher is also in the set, it appears again as a
            // replicationPartner.
            writer.WriteStartElement(XmlElementPublisher, XmlSerializationHelper.AdaxesNamespace);
            this.publisher.WriteXml(writer);
            writer.WriteEndElement();
            
            foreach (var partner in this.replicationPartners)
            {
                writer.WriteStartElement(XmlElementReplicationPartner, XmlSerializationHelper.AdaxesNamespace);
                partner.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as MSSqlReplicationGroup;
            if (other == null)
            {
                return false;
            }

            // The static object.Equals also copes when either publisher is null.
            if (!Equals(this.publisher, other.Publisher))
            {
                return false;
            }

            if (!this.replicationPartners.SetEquals(other.ReplicationPartners))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // XOR is order-independent, which matches SetEquals. For example, partner hashes 5
                // and 3 give the same result in either enumeration order.
                int result = this.publisher.GetHashCode() * 397;
                foreach (var partner in this.replicationPartners)
                {
                    result = result ^ partner.GetHashCode();
                }

                return result;
            }
        }

        public override ExternalDatabase[] GetReplicationPartners()
        {
            // The array is filled in the HashSet's enumeration order, which is not a defined
            // order.
            var result = new ExternalDatabase[this.replicationPartners.Count];
            int i = 0;
            foreach (var partner in this.replicationPartners)
            {
                result[i] = partner;
                i++;
            }

            return result;
        }

        public MSSqlDatabase Publisher
        {
            get { return this.publisher; }
        }

        /// <summary>
        /// Returns the live set, so changes made by callers alter equality, hashing and what is
        /// serialized.
        /// </summary>
        public HashSet<MSSqlDatabase> ReplicationPartners
        {
            get { return this.replicationPartners; }
        }
    }
}
