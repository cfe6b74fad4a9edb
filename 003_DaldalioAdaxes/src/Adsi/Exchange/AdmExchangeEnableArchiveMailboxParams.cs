using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
	/// Represents parameters of the procedure of enabling archive to a mailbox.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    [Guid("C28768E6-8EFF-4BC7-9191-F771C19BD9B0")]
    [ProgId("Adaxes.AdmExchangeEnableArchiveMailboxParams")]
    [Serializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public sealed class AdmExchangeEnableArchiveMailboxParams : IAdmExchangeEnableArchiveMailboxParams, IXmlSerializable
    {
        #region Fields

        private AdmExchangeConfigurationObjectReference database;

        #endregion

        #region Xml Serialization Constants

        private const string XsdType = "ExchangeEnableArchiveMailboxParams";
        private const string XmlVersion = "1.0";
        private const string XmlNamespace = "http://vendor.example/adaxes";

        private const string DatabaseXmlAttr = "database";

        #endregion

        #region IAdmExchangeEnableArchiveMailboxParams Members

        /// <summary>
        /// Specifies the mailbox database in which the user mailbox resides.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// The value being set is an <see cref="IAdmObjectReference2"/> instance 
        /// whose <see cref="IAdmObjectReference2.Type"/> property value is <see langword="true"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The value being set is a string and it cannot be converted to an
        /// <see cref="AdmObjectReference"/> instance.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The value being set cannot be converted to an <see cref="IAdmObjectReference"/> instance.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1")]
        public IAdmObjectReference Database
        {
            get
            {
                return DatabaseInternal;
            }
            set
            {
                if (value == null)
                {
                    DatabaseInternal = null;
                    return;
                }

                // Any accepted reference is converted to AdmObjectReference, and DatabaseInternal
                // then wraps it as a mailbox-database reference.
                DatabaseInternal = AdmObjectReference.ToAdmObjectReference(value);
            }
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Returns the XmlSchema describing the XML serialization of the current instance.
        /// </summary>
        /// <param name="schemas">
        /// Specifies the XmlSchemaSet to which needed schemas should be added.
        /// </param>
        /// <returns>
        /// The XmlSchema describing the XML serialization of the current instance.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <em>schemas</em> is <see langword="null"/>.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0")]
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            // The core schema is added to the set so that the returned qualified type name can be
            // resolved against it.
            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
            return new XmlQualifiedName(XsdType, XmlNamespace);
        }

        /// <summary>
        /// This member is reserved for .NET Framework use and is not intended to be used directly.
        /// </summary>
        /// <returns>
        /// <see langword="null"/>.
        /// </returns>
        public XmlSchema GetSchema()
        {
            // Returning null is required: the schema is supplied through the XmlSchemaProvider
            // attribute instead.
            return null;
        }

        /// <summary>
        /// Reads the Xml serialized data into the current instance.
        /// </summary>
        /// <param name="reader">
        /// XmlReader from which the object is read.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <em>reader</em> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Current node of the <em>reader</em> is not an Element.
        /// </exception>
        /// <exception cref="XmlException">
        /// An error occurs while deserializing (the Xml serialized data doesn't match).
        /// </exception>
    [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0")]
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
            }

            // A missing attribute gives null, and in that case the current database value is kept
            // instead of being cleared.
            string xmlDatabase = XmlSerializationHelper.ReadStringAttribute(reader, DatabaseXmlAttr, null, false);

            if (xmlDatabase != null)
            {
                // A reference read from XML is always typed as a mailbox database, matching what
                // the DatabaseInternal setter enforces.
                database = new AdmExchangeConfigurationObjectReference(
                    xmlDatabase,
                    ExchangeConfigurationObjectReferenceType.MailboxDatabase);
            }
        }

        /// <summary>
        /// Writes the Xml serialization of the current instance.
        /// </summary>
        /// <param name="writer">
        /// XmlWriter to which the current object is serialized. 
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <em>writer</em> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <em>writer</em> is in the state <see cref="XmlWriteState.Error"/> or <see cref="XmlWriteState.Closed"/>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// An error occurs while serializing (for example, attribute was found after the child node).
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0")]
        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            XmlSerializationHelper.WriteXsiTypeAttribute(writer,
                new XmlQualifiedName(XsdType, XmlNamespace));
            XmlSerializationHelper.WriteVersionAttribute(writer, XmlVersion);

            // A null database writes no attribute, and ReadXml then reads it back as absent.
            if (database != null)
            {
                // An explicit null namespace keeps the attribute unqualified, which is how ReadXml
                // looks it up.
                writer.WriteAttributeString(DatabaseXmlAttr, null, database.Serialize());
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Compares this instance with a specified <see cref="Object"/>.
        /// </summary>
        /// <param name="obj">
        /// An <see cref="Object"/> to compare with this instance. 
        /// </param>
        /// <returns>
        /// <see langword="true"/> if <em>obj</em> is an instance of 
        /// <see cref="AdmExchangeEnableArchiveMailboxParams"/> type and has equal values with current instance;
        /// otherwise, <see langword="false"/>. 
        /// </returns>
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

            AdmExchangeEnableArchiveMailboxParams otherInstance = obj as AdmExchangeEnableArchiveMailboxParams;
            if (otherInstance == null)
            {
                return false;
            }

            // Equality rests only on the database reference, so two instances that both have no
            // database are equal.
            return Object.Equals(DatabaseInternal, otherInstance.DatabaseInternal);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash follows Equals by using only the database; an instance with no database
            // always hashes to 0.
            if (database != null)
            {
                return database.GetHashCode();
            }

            return 0;
        }

        #endregion

        #region Internal Members

        internal AdmObjectReference DatabaseInternal
        {
            get
            {
                return database;
            }
            set
            {
                if (value == null)
                {
                    database = null;
                    return;
                }

                AdmExchangeConfigurationObjectReference configurationObjectRef =
                    value as AdmExchangeConfigurationObjectReference;
                // A reference that is already a mailbox-database configuration reference is kept
                // as it is; any other reference is rewrapped, so every stored reference has the
                // MailboxDatabase type.
                if (configurationObjectRef == null
                    || configurationObjectRef.ObjectReferenceType !=
                    ExchangeConfigurationObjectReferenceType.MailboxDatabase)
                {
                    configurationObjectRef = new AdmExchangeConfigurationObjectReference(
                        value,
                        ExchangeConfigurationObjectReferenceType.MailboxDatabase);
                }

                database = configurationObjectRef;
            }
        }

        internal void ResolveContainedValueReferences(ResolveValueReferenceContext context, List<string> warnings)
        {
            if (database != null)
            {
                ExchangeParameterValueReferenceResolver valueResolver =
                    ExchangeParameterValueReferenceResolver.Create(typeof(AdmObjectReference));
                // The resolved value is cast back to the configuration reference type, so the
                // resolver is expected to return that same type.
                database = (AdmExchangeConfigurationObjectReference)valueResolver.ResolveValueReferences(
                    database,
                    context,
                    ExchangeParameterNames.ArchiveDatabase,
                    warnings);
            }
        }

        #endregion
    }
}
