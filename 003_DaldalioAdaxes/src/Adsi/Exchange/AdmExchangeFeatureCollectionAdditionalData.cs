/*
 * Adds a list of mailbox feature types to the parameter-container additional data and stores it as
 * one comma-separated attribute of integer enum values. Both attribute methods call the base class
 * first and then handle the featureTypes attribute. GetSchema registers the core schema for
 * XmlSchemaProvider and names this XSD type.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Utils;

    [Serializable]
    [XmlSchemaProvider("GetSchema")]
    internal class AdmExchangeFeatureCollectionAdditionalData :
        AdmExchangeParameterContainerAdditionalData
    {
        private const string XsdType = "AdmExchangeFeatureCollectionAdditionalData";
        private const string FeatureTypesXmlAttribute = "featureTypes";
        private const char Separator = ',';

        private List<ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM> featureTypes =
            new List<ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM>();

        protected override string XsdTypeName
        {
            get { return XsdType; }
        }

        protected override void ReadXmlAttributes(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            base.ReadXmlAttributes(reader);

            // A missing or empty attribute leaves the list as it is.
            string features = XmlSerializationHelper.ReadStringAttribute(
                reader,
                FeatureTypesXmlAttribute,
                null,
                false);
            if (!string.IsNullOrEmpty(features))
            {
                // Each piece is parsed as an invariant-culture integer and appended without
                // clearing the list. For example, "1,3" adds the values 1 and 3, and a non-numeric
                // piece makes int.Parse throw.
                foreach (string feature in features.Split(','))
                {
                    int featureInt = int.Parse(feature, CultureInfo.InvariantCulture);
                    this.featureTypes.Add((ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM)featureInt);
                }
            }
        }

        protected override void WriteXmlAttributes(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            base.WriteXmlAttributes(writer);

            StringBuilder sb = new StringBuilder();
            // Writes the enum values as integers with the separator only between items, so [1, 3]
            // becomes "1,3".
            for (int i = 0; i < this.featureTypes.Count; ++i)
            {
                sb.Append(((int)this.featureTypes[i]).ToString(CultureInfo.InvariantCulture));
                if (i != this.featureTypes.Count - 1)
                {
                    sb.Append(Separator);
                }
            }

            // An empty list writes no attribute at all, which ReadXmlAttributes reads back as
            // "leave the list as it is".
            if (sb.Length != 0)
            {
                writer.WriteAttributeString(FeatureTypesXmlAttribute, sb.ToString());
            }
        }

        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return new XmlQualifiedName(XsdType, "http://vendor.example/schema");
        }

        /// <summary>
        /// Returns the live list, so callers add or remove feature types in place.
        /// </summary>
        public IList<ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM> FeatureTypes
        {
            get
            {
                return this.featureTypes;
            }
        }
    }
}
