/*
 * Serializes a set of objects, each kept as a binary id and a display name, to and from XML
 * through IXmlSerializable, so the basket can be stored inside larger serialized settings. ReadXml
 * rebuilds the items from nested item elements, and WriteXml writes them only when PersistItems is
 * set. The items live in a BasketItemCollection, which skips repeated ids and throws once it holds
 * 1000 items.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;
using Schema = System.Xml.Schema;

namespace Daldalio.Adaxes.Web.Basket
{
    /// <summary>
    /// Represents an object collection.
    /// </summary>
    [Serializable]
    [XmlRoot("basket")]
    public class Basket : IXmlSerializable
    {
        /// <summary>
        /// These four names fix the XML layout: the basket element carries a persistItems attribute
        /// and holds item elements, each with an objectId child in base64 and an objectName child;
        /// ReadXml and WriteXml must agree on them.
        /// </summary>
        private const string elementItem = "item";
        private const string elementObjectId = "objectId";
        private const string elementObjectName = "objectName";
        private const string attributePersistItems = "persistItems";

        private bool persistItems;
        private BasketItemCollection items;

        /// <summary>
        /// Creates a new instance of the <see cref="Basket"/> class.
        /// </summary>
        public Basket()
        {
            this.items = new BasketItemCollection();
        }

        #region IXmlSerializable Members

        /// <summary>
        /// Returning null is what IXmlSerializable expects when no schema is supplied.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            // The reader must sit on the basket element itself, because its attribute is read
            // before the content is entered.
            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
            }

            this.persistItems = XmlSerializationHelper.ReadBoolAttribute(reader,
                attributePersistItems, null, true);
            // A self-closing basket element has no end tag, so one Read moves past it and any
            // items already in the collection stay as they were.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.Read();
            reader.MoveToContent();
            // Each pass consumes one whole item element and leaves the reader on the next node.
            // The first node that is not an item element ends the loop, and the basket's end tag
            // is expected after it. Items go through the collection's Add, so a repeated id is
            // skipped and an item beyond 1000 throws.
            while (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementItem)
            {
                reader.ReadStartElement();
                reader.ReadStartElement(elementObjectId);
                byte[] objectId = XmlSerializationHelper.ReadBinaryAsBase64(reader);
                reader.ReadEndElement();
                reader.MoveToContent();
                string objectName = reader.ReadElementString(elementObjectName);
                this.Items.Add(new BasketItem(objectId, objectName));
                reader.MoveToContent();
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // The attribute is always written but the items only when PersistItems is true, so a
            // basket saved with it off reads back empty.
            XmlSerializationHelper.WriteBoolAttribute(writer, Basket.attributePersistItems, null, this.PersistItems);

            if (this.PersistItems)
            {
                foreach (BasketItem item in this.Items)
                {
                    writer.WriteStartElement(Basket.elementItem);
                    writer.WriteStartElement(Basket.elementObjectId);
                    byte[] objectId = item.GetObjectId();
                    writer.WriteBase64(objectId, 0, objectId.Length);
                    writer.WriteEndElement();
                    writer.WriteElementString(Basket.elementObjectName, item.ObjectName);
                    writer.WriteEndElement();
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the "persist items" value.
        /// </summary>
        public bool PersistItems
        {
            get { return this.persistItems; }
            set { this.persistItems = value; }
        }

        /// <summary>
        /// Gets the collection's items.
        /// </summary>
        public BasketItemCollection Items
        {
            get { return this.items; }
        }
    }
}
