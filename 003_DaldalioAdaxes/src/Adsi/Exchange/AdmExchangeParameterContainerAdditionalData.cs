/*
 * Extends the base additional data with a name-keyed set of nested additional data, one per child
 * parameter container, and serializes each entry as a childContainer element in the core
 * namespace. ReadChildElement rebuilds the dictionary one element at a time and hands any other
 * element to the base class. WriteChildElements writes the base elements first and then one
 * wrapper element per entry. GetSchema, named by the XmlSchemaProvider attribute, tells the
 * serializer which schema type describes this class.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Represents a set of settings related to a ADM Exchange Parameters Container object required
    /// for serialization.
    /// </summary>
    [Serializable]
    [XmlSchemaProvider("GetSchema")]
    internal class AdmExchangeParameterContainerAdditionalData : ExchangeParameterContainerAdditionalData
    {
        #region Constants

        /// <summary>
        /// Type name used by both GetSchema and the XsdTypeName override, which keeps the two in
        /// step.
        /// </summary>
        private const string XsdType = "AdmExchangeParameterContainerAdditionalData";
        private const string ChildContainerXmlElement = "childContainer";

        #endregion Constants


        #region Constructors

        public AdmExchangeParameterContainerAdditionalData() {}

        #endregion Constructors


        #region 'Public' Properties

        /// <summary>
        /// Exposes the live dictionary, not a copy; AdmExchangeParametersContainer adds to it while
        /// saving and reads from it while loading.
        /// </summary>
        public Dictionary<string, ExchangeParameterContainerAdditionalData>
            ChildContainerDataItems
        {
            get { return this.childContainerDataItems; }
        }

        #endregion 'Public' Properties


        #region Overridden Properties

        protected override string XsdTypeName
        {
            get { return XsdType; }
        }

        #endregion Overridden Properties


        #region XmlSchemaProvider support methods

        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException(nameof(schemas));
            }

            // Registers the core schema so that the returned qualified name can be resolved within
            // the set.
            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return new XmlQualifiedName(XsdType, XmlSerializationHelper.AdaxesCoreNamespace);
        }

        #endregion XmlSchemaProvider support methods


        #region Overridden Methods

        /// <summary>
        /// Called for each child element; a matching childContainer is deserialized in full and
        /// then filed under its own Name.
        /// </summary>
        protected override void ReadChildElement(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            if (reader.LocalName == ChildContainerXmlElement &&
                reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNamespace)
            {
                ExchangeParameterContainerAdditionalData additionalData =
                    (ExchangeParameterContainerAdditionalData)XmlSerializationHelper.DeserializeObject(reader, false);

                // Read the end tag of the element
                reader.Read();

                // Entries are keyed by Name, so an entry without a name has no key to be stored
                // under.
                if (string.IsNullOrEmpty(additionalData.Name))
                {
                    // Invalid node, just skip it
                    return;
                }

                // The first occurrence wins: with two childContainer elements named A, the first
                // one's data is kept.
                if (this.childContainerDataItems.ContainsKey(additionalData.Name))
                {
                    // Duplicate name, just skip it
                    return;
                }

                this.childContainerDataItems.Add(additionalData.Name, additionalData);
            }
            else
            {
                // Any other element is left for the base class to read.
                base.ReadChildElement(reader);
            }
        }

        protected override void WriteChildElements(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            // Base elements are written first, so they come before every childContainer element in
            // the output.
            base.WriteChildElements(writer);

            foreach (KeyValuePair<string, ExchangeParameterContainerAdditionalData> pair in this.childContainerDataItems)
            {
                writer.WriteStartElement(ChildContainerXmlElement,
                    XmlSerializationHelper.AdaxesCoreNamespace);

                // Each value sits inside its own childContainer element, which is the shape
                // ReadChildElement looks for.
                XmlSerializationHelper.SerializeObject(pair.Value, writer, false);

                writer.WriteEndElement();
            }
        }

        #endregion Overridden Methods


        #region Fields

        /// <summary>
        /// Ordinal keys: names that differ only in case, such as Mail and mail, are separate
        /// entries.
        /// </summary>
        private Dictionary<string, ExchangeParameterContainerAdditionalData> childContainerDataItems =
            new Dictionary<string, ExchangeParameterContainerAdditionalData>(
                StringComparer.Ordinal);  // Case-sensitive comparison

        #endregion Fields
    }
}
