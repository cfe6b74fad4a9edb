/*
 * Loads, once per process, a case-insensitive map from alias names to lists of directory attribute
 * names, read from an XML file that FileFinder.FindFile locates. Instance builds the shared object
 * on first use through CreateInstance, which runs XmlSerializer over the file; the serializer then
 * calls ReadXml, and the static GetSchema supplies the schema type that the XmlSchemaProvider
 * attribute names. If no file is found or reading it fails with a caught exception, the cache is
 * empty rather than missing. Only reading is supported, so the instance GetSchema and WriteXml
 * throw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory
{
    /// <exclude/>
    [XmlRoot(ElementAliases, Namespace = XmlSerializationHelper.DaldalioAttributeAliasesNamespace)]
    [XmlSchemaProvider("GetSchema")]
    public class AttributeAliasesCache : IXmlSerializable
    {
        #region Public Constants

        /// <exclude/>
        public const string FileName = "AttributeNameAliases.xml";

        #endregion

        #region Xml Element Names

        /// <exclude/>
        public const string ElementAliases = "aliases";

        /// <exclude/>
        public const string ElementAlias = "alias";

        /// <exclude/>
        public const string ElementAttributeName = "attributeName";

        #endregion

        #region Xml Attribute Name

        /// <exclude/>
        public const string AttributeName = "name";

        #endregion

        #region Xml Schema Typenames

        /// <summary>
        /// Schema type name that GetSchema(XmlSchemaSet) returns for the root element.
        /// </summary>
        private const string xsdTypeAliases = "Aliases";

        #endregion

        #region Static Instance

        /// <summary>
        /// Built lazily by Instance under instanceSyncRoot and not replaced afterwards.
        /// </summary>
        private static AttributeAliasesCache instance;

        #endregion

        #region Not Implemented IXmlSerializable members

        /// <exclude/>
        public XmlSchema GetSchema()
        {
            // XmlSchemaProvider points the serializer at the static GetSchema(XmlSchemaSet), so
            // this instance method is not used for that.
            throw new NotSupportedException();
        }

        /// <exclude/>
        public void WriteXml(XmlWriter writer)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Private Constructor

        private AttributeAliasesCache()
        {
            // Keys compare with OrdinalIgnoreCase, so "Mail" and "mail" are one alias in both
            // ReadXml and GetAttributeNames.
            aliases = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        }

        #endregion

        #region IXmlSerializable Members

        /// <exclude/>
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            if (reader.NodeType != XmlNodeType.Element)
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");

            // skip root element
            reader.Read();
            reader.MoveToContent();

            // Each pass consumes one alias element, and the loop stops at the first node that is
            // not an alias element in the aliases namespace.
            while (reader.NodeType == XmlNodeType.Element &&
                  reader.LocalName == AttributeAliasesCache.ElementAlias &&
                  reader.NamespaceURI == XmlSerializationHelper.DaldalioAttributeAliasesNamespace)
            {
                // The name attribute has to be read while the reader is still on the start tag,
                // because ReadStartElement moves past it and its attributes.
                string alias = XmlSerializationHelper.ReadStringAttribute(reader,
                    AttributeAliasesCache.AttributeName, null, true);

                reader.ReadStartElement(AttributeAliasesCache.ElementAlias,
                    XmlSerializationHelper.DaldalioAttributeAliasesNamespace);

                reader.MoveToContent();

                List<string> attributeNames;
                // An alias that appears in several elements shares one list that later elements
                // append to; two alias elements both named x holding a and b give x -> [a, b].
                if (!aliases.TryGetValue(alias, out attributeNames))
                {
                    attributeNames = new List<string>();
                    aliases.Add(alias, attributeNames);
                }

                // An alias element with no attributeName children still gets an entry in the map,
                // with an empty list.
                while (reader.NodeType == XmlNodeType.Element &&
                       reader.LocalName == ElementAttributeName &&
                       reader.NamespaceURI == XmlSerializationHelper.DaldalioAttributeAliasesNamespace)
                {
                    attributeNames.Add(reader.ReadElementString());
                    reader.MoveToContent();
                }

                // If any child other than attributeName in this namespace is present, the reader
                // is not on the end tag and ReadEndElement throws an XmlException.
                reader.ReadEndElement();
                reader.MoveToContent();
            }
        }

        /// <exclude/>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
                throw new ArgumentNullException("schemas");

            XmlSchema schema = XmlSerializationHelper.DaldalioAttributeAliasesSchema;
            schemas.Add(schema);
            return new XmlQualifiedName(xsdTypeAliases, XmlSerializationHelper.DaldalioAttributeAliasesNamespace);
        }

        #endregion

        #region Properties

        /// <exclude/>
        public static AttributeAliasesCache Instance
        {
            get
            {
                // The outer test skips the lock once the instance exists, and the inner test stops
                // two threads that both saw null from each building one.
                if (instance == null)
                {
                    lock (instanceSyncRoot)
                    {
                        if (instance == null)
                            instance = CreateInstance();
                    }
                }

                return instance;
            }
        }

        #endregion

        #region Public Methods

        /// <exclude/>
        public ReadOnlyCollection<string> GetAttributeNames(string alias)
        {
            List<string> attributeNames;
            // An unknown alias returns null rather than an empty collection, and a null alias
            // makes TryGetValue throw ArgumentNullException.
            if (!aliases.TryGetValue(alias, out attributeNames))
                return null;

            return attributeNames.AsReadOnly();
        }

        /// <exclude/>
        public string[] GetAllAliases()
        {
            // The keys are copied into a new array, so callers cannot change the map through the
            // result.
            string[] result = new string[aliases.Count];
            aliases.Keys.CopyTo(result, 0);
            return result;
        }

        #endregion

        #region Private Static CreateInstance Methods

        private static AttributeAliasesCache CreateInstance()
        {
            // A missing file is not treated as an error; the cache simply has no aliases.
            string filePath = FileFinder.FindFile(FileName);

            if (filePath == null)
                return new AttributeAliasesCache();

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;

            // With ProcessSchemaLocation, schema locations named inside the file are used for
            // validation, and a document that fails them throws during Deserialize.
            settings.ValidationType = ValidationType.Schema;
            settings.ValidationFlags = XmlSchemaValidationFlags.ProcessSchemaLocation;

            using (XmlReader reader = XmlReader.Create(filePath, settings))
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(AttributeAliasesCache));
                    return (AttributeAliasesCache)serializer.Deserialize(reader);
                }
                catch (IOException)
                {
                }
                catch (XmlException)
                {
                }
                catch (InvalidOperationException)
                {
                }

                // This line is reached only after one of the three caught exception types; any
                // other exception propagates out of Instance.
                return new AttributeAliasesCache();
            }
        }

        #endregion

        #region Private Static Fields

        private static readonly object instanceSyncRoot = new object();

        #endregion

        #region Private Fields

        private Dictionary<string, List<string>> aliases;

        #endregion
    }
}
