namespace Daldalio.Adaxes.Adsi.Exchange
{
    using System;
    using System.Runtime.InteropServices;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    using Daldalio.Adaxes.Adsi.Resources;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Settings for resetting the unified messaging PIN of a mailbox: a given PIN or one generated
    /// automatically, and whether the user must change it at first use. Stored as XML in
    /// adm-MsExchUMResetPinParams (see UMResetPinParamsValueParameter).
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public class AdmExchangeUMResetPinParams :
        IAdmExchangeUMResetPinParams, IXmlSerializable
    {
        private const string XmlAttributePin = "pin";
        private const string XmlAttributeGeneratePinAutomatically = "generatePinAutomatically";
        private const string XmlAttributePinExpired = "pinExpired";

        private const string XsdType = "ExchangeUMResetPinParams";

        private const string XmlVersion = "1.0";

        private string pin;
        private bool generatePinAutomatically;
        /// <summary>
        /// Defaults to true, like the PIN of a newly enabled UM mailbox, so the user is asked to
        /// change it at first use unless a caller or the XML says otherwise.
        /// </summary>
        private bool pinExpired = true;

        public AdmExchangeUMResetPinParams()
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AdmExchangeUMResetPinParams(IAdmExchangeUMResetPinParams prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            this.pin = prototype.Pin;
            this.generatePinAutomatically = prototype.GeneratePinAutomatically;
            this.pinExpired = prototype.PinExpired;
        }

        public string Pin
        {
            get
            {
                // Null and empty both read back as an empty string, as in AdmExchangeEnableUMMailboxParams.
                return this.pin ?? string.Empty;
            }

            set
            {
                this.pin = value;
            }
        }

        public bool GeneratePinAutomatically
        {
            get
            {
                return this.generatePinAutomatically;
            }

            set
            {
                this.generatePinAutomatically = value;
            }
        }

        public bool PinExpired
        {
            get
            {
                return this.pinExpired;
            }

            set
            {
                this.pinExpired = value;
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads only attributes of the current element and does not advance the reader.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
            }

            this.pin = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributePin, null, false);

            this.generatePinAutomatically = XmlSerializationHelper.ReadBoolAttribute(
                reader,
                XmlAttributeGeneratePinAutomatically,
                null,
                false);

            this.pinExpired = XmlSerializationHelper.ReadBoolAttribute(
                reader,
                XmlAttributePinExpired,
                null,
                false);
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            XmlSerializationHelper.WriteXsiTypeAttribute(
                writer,
                new XmlQualifiedName(XsdType, "http://vendor.example/schema"));

            XmlSerializationHelper.WriteVersionAttribute(writer, XmlVersion);

            if (!string.IsNullOrEmpty(this.pin))
            {
                writer.WriteAttributeString(XmlAttributePin, null, this.pin);
            }

            // Boolean flags are always written, so their defaults never need to be assumed on read.
            XmlSerializationHelper.WriteBoolAttribute(
                writer,
                XmlAttributeGeneratePinAutomatically,
                null,
                this.generatePinAutomatically);

            XmlSerializationHelper.WriteBoolAttribute(writer, XmlAttributePinExpired, null, this.pinExpired);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            AdmExchangeUMResetPinParams other = obj as AdmExchangeUMResetPinParams;
            if (other == null)
            {
                return false;
            }

            return this.Pin == other.Pin &&
                this.generatePinAutomatically == other.generatePinAutomatically &&
                this.pinExpired == other.pinExpired;
        }

        public override int GetHashCode()
        {
            return this.Pin.GetHashCode() ^
                this.generatePinAutomatically.GetHashCode() ^
                (this.pinExpired.GetHashCode() << 1);
        }
    }
}
