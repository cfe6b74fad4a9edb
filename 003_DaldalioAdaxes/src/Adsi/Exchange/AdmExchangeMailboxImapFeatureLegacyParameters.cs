/*
 * Holds two IMAP-only flags on top of the protocol legacy parameters it derives from, and carries
 * them through copying, equality, hashing and XML. The copy constructor, Clone, Equals,
 * GetHashCode, ReadXml and WriteXml each hand control to the base first and then deal with the two
 * flags. The flags are stored as boolean XML attributes. GetSchema supplies the schema type for
 * XML serialization.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// XmlSerializer calls the static GetSchema method named here to get the XSD type, instead of
    /// inferring one from the class.
    /// </summary>
    [Serializable]
    [XmlSchemaProvider("GetSchema")]
    class AdmExchangeMailboxImapFeatureLegacyParameters : AdmExchangeMailboxProtocolFeatureLegacyParameters,
        IAdmExchangeMailboxImapFeatureLegacyParameters
    {
        #region Private members

        /// <summary>
        /// Both flags are false on a new instance from the parameterless constructor.
        /// </summary>
        private bool enableFastMessageRetrieval;
        private bool includePublicFoldersOnFolderListRequest;

        /// <summary>
        /// Used by both XsdTypeName and GetSchema, so the two always report the same type name.
        /// </summary>
        private const string XsdType = "ExchangeMailboxImapFeatureLegacyParameters";
        /// <summary>
        /// These names appear in stored XML, so renaming them stops older XML from matching.
        /// </summary>
        private const string EnableFastMessageRetrievalXmlAttr = "enableFastMessageRetrieval";
        private const string IncludePublicFoldersOnFolderListRequestXmlAttr = "includePublicFoldersOnFolderListRequest";

        #endregion


        public AdmExchangeMailboxImapFeatureLegacyParameters()
        {
        }


        /// <exception cref="ArgumentNullException"><paramref name="prototype"/> is null.</exception>
        public AdmExchangeMailboxImapFeatureLegacyParameters(
            IAdmExchangeMailboxImapFeatureLegacyParameters prototype)
            : base(prototype)
        {
            // The base constructor has already run with the prototype when this check is reached.
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            enableFastMessageRetrieval = prototype.EnableFastMessageRetrieval;
            includePublicFoldersOnFolderListRequest = prototype.IncludePublicFoldersOnFolderListRequest;
        }


        #region IAdmExchangeMailboxImapFeatureLegacyParameters Members

        public bool EnableFastMessageRetrieval
        {
            get { return enableFastMessageRetrieval; }
            set { enableFastMessageRetrieval = value; }
        }


        /// <summary>
        /// Gets or sets a value that indicates whether to include public folders
        /// in the list of user's folders returned by the IMAP4 server.
        /// </summary>
        public bool IncludePublicFoldersOnFolderListRequest
        {
            get { return includePublicFoldersOnFolderListRequest; }
            set { includePublicFoldersOnFolderListRequest = value; }
        }

        #endregion


        #region ICloneable

        /// <summary>
        /// Goes through the copy constructor, so the clone gets this object's base state and both
        /// flags.
        /// </summary>
        public override object Clone()
        {
            return new AdmExchangeMailboxImapFeatureLegacyParameters(this);
        }

        #endregion


        #region object overrides

        public override bool Equals(object obj)
        {
            // Anything the base comparison rejects is unequal here without looking at the flags.
            if (!base.Equals(obj)) 
            { 
                return false; 
            }

            // An object of the base class that the base accepted still fails here, so it never
            // equals this class.
            var param = obj as AdmExchangeMailboxImapFeatureLegacyParameters;
            if (param == null)
            {
                return false;
            }

            return 
                param.enableFastMessageRetrieval == enableFastMessageRetrieval &&
                param.includePublicFoldersOnFolderListRequest == includePublicFoldersOnFolderListRequest;
        }


        public override int GetHashCode()
        {        
            unchecked
            {
                // Each step multiplies by 397 and XORs in a flag, whose hash is 1 for true and 0
                // for false. With a base hash of 5 and flags true, false: 5*397=1985, ^1 gives
                // 1984; 1984*397=787648, ^0 stays 787648. Overflow wraps because of unchecked.
                int result = base.GetHashCode();

                result = (result * 397) ^ enableFastMessageRetrieval.GetHashCode();
                result = (result * 397) ^ includePublicFoldersOnFolderListRequest.GetHashCode();

                return result;
            }
        }

        #endregion


        #region AdmExchangeMailboxProtocolFeatureLegacyParameters overrides

        protected override string XsdTypeName
        {
            get { return XsdType; }
        }


        public override void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // The base reads its part first, and the two flag attributes are then read from the
            // reader as the base leaves it.
            base.ReadXml(reader);

            enableFastMessageRetrieval = XmlSerializationHelper.ReadBoolAttribute(
                reader, EnableFastMessageRetrievalXmlAttr, null, false);

            includePublicFoldersOnFolderListRequest = XmlSerializationHelper.ReadBoolAttribute(
                reader, IncludePublicFoldersOnFolderListRequestXmlAttr, null, false);
        }


        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // XmlWriter accepts attributes only while on a start element, so the base output must
            // leave the writer there.
            base.WriteXml(writer);

            XmlSerializationHelper.WriteBoolAttribute(writer, EnableFastMessageRetrievalXmlAttr, null, enableFastMessageRetrieval);
            XmlSerializationHelper.WriteBoolAttribute(writer, IncludePublicFoldersOnFolderListRequestXmlAttr, null, includePublicFoldersOnFolderListRequest);
        }

        #endregion


        #region XML Schema provider method

        /// <exception cref="ArgumentNullException"><paramref name="schemas"/> is null.</exception>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            // The shared core schema is added so the returned name can be resolved to a type in
            // that schema set.
            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return new XmlQualifiedName(XsdType, "http://schemas.example/adaxes");
        }
        #endregion
    }
}
