/*
 * Serializes the mail-specific state of mail parameters to XML as attributes plus an optional
 * nested warnings element: Exchange version, administrative group, policy-support flag, error text
 * and warnings. The read overrides run the base reader first and then parse their own parts, and
 * the write overrides do the same in mirror. Properties expose the same five values for
 * AdmExchangeMailParameters to fill on save and read on load. GetSchema names the schema type for
 * XML serialization through the attribute on the class.
 */
using System;
using System.Xml;
using System.Xml.Schema;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [Serializable]
    [System.Xml.Serialization.XmlSchemaProviderAttribute("GetSchema")]
    internal class AdmExchangeMailParametersAdditionalData : AdmExchangeParameterContainerAdditionalData
    {
        protected override string XsdTypeName
        {
            get { return XsdType; }
        }

        /// <summary>
        /// The base attributes are read first. The support flag is stored as an integer: a missing
        /// attribute gives null, 0 gives false, and any other number, such as 1 or 2, gives true.
        /// </summary>
        protected override void ReadXmlAttributes(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            base.ReadXmlAttributes(reader);

            exchangeVersion = (ADM_EXCHANGE_VERSION)XmlSerializationHelper.ReadIntAttribute(
                reader, ExchangeVersionXmlAttr, null, false);
            administrativeGroup = XmlSerializationHelper.ReadStringAttribute(reader,
                AdministrativeGroupAttrName, null, false);

            int? isEmailAddressPolicyEnabledSupportedInt = XmlSerializationHelper.ReadInt32Attribute(reader,
                IsEmailAddressPolicyEnabledSupportedAttrName, null, false);
            if (isEmailAddressPolicyEnabledSupportedInt != null)
            {
                isEmailAddressPolicyEnabledSupported = (isEmailAddressPolicyEnabledSupportedInt != 0);
            }
            else
            {
                isEmailAddressPolicyEnabledSupported = null;
            }
            setEmailAddressPolicyEnabledError = XmlSerializationHelper.ReadStringAttribute(reader,
                SetEmailAddressPolicyEnabledErrorAttrName, null, false);
        }

        /// <summary>
        /// Only a warnings element in the Adaxes namespace is handled here; any other child goes to
        /// the base. An empty element is consumed and leaves warnings as it was.
        /// </summary>
        protected override void ReadChildElement(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            if (reader.LocalName == WarningsXmlElement && reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace)
            {
                if (reader.IsEmptyElement)
                {
                    reader.ReadStartElement();
                    return;
                }

                var warningsList = new System.Collections.Generic.List<string>();

                reader.ReadStartElement();

                // MoveToContent skips whitespace and comments. Each matching warning child is read
                // as a string, which also moves past its end tag, so the loop continues without
                // another Read.
                while (!reader.EOF)
                {
                    reader.MoveToContent();

                    if (reader.NodeType == XmlNodeType.Element && reader.LocalName == WarningXmlElement 
                            && reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace)
                    {
                        warningsList.Add(reader.ReadElementString());
                        continue;
                    }

                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == WarningsXmlElement
                            && reader.NamespaceURI == XmlSerializationHelper.AdaxesNamespace)
                    {
                        // The matching end tag closes the list, and the loop stops right after it.
                        reader.ReadEndElement();
                        break;
                    }

                    // Any other node is stepped over one at a time, so warning elements nested
                    // inside an unknown child are still collected.
                    reader.Read();
                }

                // Replaces any earlier warnings only when a non-empty element was read.
                warnings = warningsList.ToArray();
            }
            else
            {
                base.ReadChildElement(reader);
            }
        }

        protected override void WriteXmlAttributes(XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            // The version is always written. The other attributes are omitted when unset, and an
            // empty error text is treated as unset and not written.
            base.WriteXmlAttributes(writer);

            XmlSerializationHelper.WriteIntAttribute(writer, ExchangeVersionXmlAttr, null, (int)exchangeVersion);
            
            if (administrativeGroup != null)
                writer.WriteAttributeString(AdministrativeGroupAttrName, null, administrativeGroup);
            if (isEmailAddressPolicyEnabledSupported != null)
            {
                // Writes 1 or 0 so that ReadXmlAttributes turns it back into true or false.
                XmlSerializationHelper.WriteIntAttribute(writer, IsEmailAddressPolicyEnabledSupportedAttrName, null,
                    isEmailAddressPolicyEnabledSupported.Value ? 1 : 0);
            }
            if (!String.IsNullOrEmpty(setEmailAddressPolicyEnabledError))
            {
                writer.WriteAttributeString(SetEmailAddressPolicyEnabledErrorAttrName, null,
                    setEmailAddressPolicyEnabledError);
            }
        }

        protected override void WriteChildElements(XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            base.WriteChildElements(writer);

            // A null or empty array writes no element. On read, warnings then stay as they were,
            // null for a new instance.
            if (warnings != null && warnings.Length > 0)
            {
                writer.WriteStartElement(WarningsXmlElement, XmlSerializationHelper.AdaxesNamespace);

                foreach (string warning in warnings)
                    writer.WriteElementString(WarningXmlElement, XmlSerializationHelper.AdaxesNamespace, warning);

                writer.WriteEndElement();
            }
        }

        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
                throw new ArgumentNullException(nameof(schemas));

            // Registers the core schema, where the type named by XsdType is expected to be
            // defined.
            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return new XmlQualifiedName(XsdType, XmlSerializationHelper.AdaxesNamespace);
        }

        #region Properties

        public ADM_EXCHANGE_VERSION ExchangeVersion
        {
            get { return exchangeVersion; }
            set { exchangeVersion = value; }
        }

        public string AdministrativeGroup
        {
            get { return administrativeGroup; }
            set { administrativeGroup = value; }
        }

        public string[] Warnings
        {
            get { return warnings; }
            set { warnings = value; }
        }

        public bool? IsEmailAddressPolicyEnabledSupported
        {
            get { return isEmailAddressPolicyEnabledSupported; }
            set { isEmailAddressPolicyEnabledSupported = value; }
        }

        public string SetEmailAddressPolicyEnabledError
        {
            get { return setEmailAddressPolicyEnabledError; }
            set { setEmailAddressPolicyEnabledError = value; }
        }

        #endregion

        /// <summary>
        /// Schema type name returned both by XsdTypeName and by GetSchema.
        /// </summary>
        private const string XsdType = "AdmExchangeMailParametersAdditionalData";

        private ADM_EXCHANGE_VERSION exchangeVersion;
        private string administrativeGroup;
        private string[] warnings;
        private bool? isEmailAddressPolicyEnabledSupported;
        private string setEmailAddressPolicyEnabledError;
         
        private const string ExchangeVersionXmlAttr = "exchangeVersion";
        private const string AdministrativeGroupAttrName = "administrativeGroup";
        private const string IsEmailAddressPolicyEnabledSupportedAttrName = "isEmailAddressPolicyEnabledSupported";
        private const string SetEmailAddressPolicyEnabledErrorAttrName = "setEmailAddressPolicyEnabledError";
        private const string WarningsXmlElement = "warnings";
        private const string WarningXmlElement = "warning";
    }
}
