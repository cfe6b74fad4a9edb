/*
 * Keeps per-language maps from LDAP attribute names to display names, with optional overrides per
 * object class, loaded from XML files. GetInstance looks up a cache by the culture's three-letter
 * language name in a static map; on a miss, CreateInstance picks a file and runs XmlSerializer,
 * which calls ReadXml. ReadXml reads each friendlyNameItem through FriendlyNamesCacheItem.ReadXml
 * and keeps the first item per attribute name. GetFriendlyName prefers an object-class-specific
 * name and falls back to the general one. ResetCache empties the static map so that later
 * GetInstance calls load the files again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory
{
    /// <summary>
    /// This is the root element name and namespace the serializer expects, and
    /// GetSchema(XmlSchemaSet) supplies the matching schema type.
    /// </summary>
    [XmlRoot("friendlyNames", Namespace = XmlSerializationHelper.DaldalioAttributeFriendlyNamesNamespace)]
    [XmlSchemaProvider("GetSchema")]
    public class AttributeFriendlyNamesCache : IXmlSerializable
    {
        #region Private Fields

        /// <summary>
        /// These are the files CreateInstance tries; the {0} slot takes a three-letter language
        /// name, and defaultLanguage is the second choice before the file with no language part.
        /// </summary>
        private const string invariantCultureFile = "AttributeFriendlyNames2.xml";
        private const string specificCultureFile = "AttributeFriendlyNames2.{0}.xml";
        private const string defaultLanguage = "eng";

        private const string elementFriendlyNameItem = "friendlyNameItem";
        private const string elementLdapName = "ldapName";
        private const string elementFriendlyName = "friendlyName";
        private const string elementSpecificFriendlyName = "specificFriendlyName";
        private const string elementOrigin = "origin";

        private const string attrObjectClass = "objectClass";

        private const string xsdTypeFriendlyNames = "FriendlyNames";

        /// <summary>
        /// Keyed case-insensitively by LDAP attribute name and filled only by ReadXml.
        /// </summary>
        private Dictionary<string, FriendlyNamesCacheItem> friendlyNames =
            new Dictionary<string, FriendlyNamesCacheItem>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Not implemented XmlSerializable interface members

        /// <exclude/>
        public XmlSchema GetSchema()
        {
            throw new NotSupportedException();
        }

        /// <exclude/>
        public void WriteXml(XmlWriter writer)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Private Constructors

        private AttributeFriendlyNamesCache()
        {
        }

        #endregion

        #region Public Methods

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

            // The loop stops at the first node that is not a friendlyNameItem in this namespace,
            // normally the root's end tag.
            while (reader.NodeType == XmlNodeType.Element &&
                   reader.LocalName == elementFriendlyNameItem &&
                   reader.NamespaceURI == XmlSerializationHelper.DaldalioAttributeFriendlyNamesNamespace)
            {
                FriendlyNamesCacheItem item = new FriendlyNamesCacheItem();
                // This consumes the whole item element including its end tag, so the loop still
                // advances when the item is dropped below.
                item.ReadXml(reader);

                // With duplicate attribute names the first item read wins; each later one is
                // logged as a warning and dropped.
                if (friendlyNames.ContainsKey(item.AttributeName))
                {
                    Logger.Log(MessageType.Warning,
                        string.Format(CultureInfo.InvariantCulture,
                            Daldalio.Adaxes.Adsi.Resources.Strings.ErrorMoreThanOneFriendlyNameTemplate, item.AttributeName));
                    continue;
                }

                friendlyNames.Add(item.AttributeName, item);
            }
        }

        /// <exclude/>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
                throw new ArgumentNullException("schemas");

            schemas.Add(XmlSerializationHelper.DaldalioAttributeFriendlyNamesSchema);
            return new XmlQualifiedName(xsdTypeFriendlyNames, XmlSerializationHelper.DaldalioAttributeFriendlyNamesNamespace);
        }

        /// <exclude/>
        public static AttributeFriendlyNamesCache GetInstance(CultureInfo culture)
        {
            if (culture == null)
                throw new ArgumentNullException("culture");

            // For example, fr-FR and fr-CA both give "fra" and so share one cache, while the
            // invariant culture gives "ivl".
            string languageName = culture.ThreeLetterISOLanguageName;

            AttributeFriendlyNamesCache instance;

            // Lookup and insert are locked separately so that file loading runs outside the lock.
            // Two callers that miss together may each load a cache; only the first one added is
            // stored, but each caller returns its own.
            lock (syncRoot)
            {
                if (map.TryGetValue(languageName, out instance))
                    return instance;
            }

            instance = CreateInstance(languageName);

            lock (syncRoot)
            {
                if (!map.ContainsKey(languageName))
                    map.Add(languageName, instance);
            }

            return instance;
        }

        /// <exclude/>
        public static void ResetCache()
        {
            // Caches already handed out stay usable, and only the map forgets them, so the next
            // GetInstance for each language reloads from disk.
            lock (syncRoot)
            {
                if (map != null)
                    map.Clear();
            }
        }

        #endregion

        /// <exclude/>
        public bool HasFriendlyName(string attributeName)
        {
            // Check this before calling GetFriendlyName or GetSpecificFriendlyName, because both
            // index the dictionary directly and throw KeyNotFoundException for an unknown
            // attribute name.
            return friendlyNames.ContainsKey(attributeName);
        }

        /// <exclude/>
        public string GetFriendlyName(string attributeName, string objectClass)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(attributeName, "attributeName");

            // Example: if description has a specific name for class user, (description, user)
            // returns that name, while (description, group) or a null objectClass returns the
            // general FriendlyName.
            string specificName = null;
            if (!string.IsNullOrEmpty(objectClass))
                specificName = friendlyNames[attributeName].GetSpecificFriendlyName(objectClass);
            if (specificName != null)
                return specificName;

            return friendlyNames[attributeName].FriendlyName;
        }

        /// <exclude/>
        public string GetSpecificFriendlyName(string attributeName, string objectClass)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(attributeName, "attributeName");
            ExceptionHelper.ThrowIfNullOrEmpty(objectClass, "objectClass");

            // This returns null when the item has no override for objectClass, and unlike
            // GetFriendlyName it does not fall back to the general name.
            return friendlyNames[attributeName].GetSpecificFriendlyName(objectClass);
        }

        #region Private Static CreateInstance Method

        private static AttributeFriendlyNamesCache CreateInstance(string languageName)
        {
            // Fallback order for "fra" is AttributeFriendlyNames2.fra.xml, then
            // AttributeFriendlyNames2.eng.xml, then AttributeFriendlyNames2.xml, and finally an
            // empty cache.
            string filePath =
                FileFinder.FindFile(string.Format(CultureInfo.InvariantCulture, specificCultureFile, languageName));

            if (filePath == null)
                filePath =
                    FileFinder.FindFile(string.Format(CultureInfo.InvariantCulture,
                        specificCultureFile, defaultLanguage));

            if (filePath == null)
            {
                filePath = FileFinder.FindFile(invariantCultureFile);

                if (filePath == null)
                    return new AttributeFriendlyNamesCache();
            }

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;

            // Schema locations named in the file are honoured, so a document that fails validation
            // makes Deserialize throw and falls back to an empty cache.
            settings.ValidationType = ValidationType.Schema;
            settings.ValidationFlags = XmlSchemaValidationFlags.ProcessSchemaLocation;
            using (XmlReader reader = XmlReader.Create(filePath, settings))
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(AttributeFriendlyNamesCache));
                    return (AttributeFriendlyNamesCache)serializer.Deserialize(reader);
                }
                catch (System.IO.IOException)
                {
                }
                catch (XmlException)
                {
                }
                catch (InvalidOperationException)
                {
                }

                // This is reached after a caught IO, XML or InvalidOperationException
                // (XmlSerializer wraps reading errors in the latter). The empty cache is still
                // stored by GetInstance, so the file is not retried until ResetCache.
                return new AttributeFriendlyNamesCache();
            }

        }

        #endregion

        #region Private Static Fields

        /// <summary>
        /// Shared by all threads; GetInstance and ResetCache read and change it only under
        /// syncRoot.
        /// </summary>
        static Dictionary<string, AttributeFriendlyNamesCache> map
            = new Dictionary<string, AttributeFriendlyNamesCache>(StringComparer.OrdinalIgnoreCase);

        static readonly object syncRoot = new object();

        #endregion

        /// <summary>
        /// Holds one friendlyNameItem element: the LDAP name, its general friendly name and an
        /// optional map from object class to name.
        /// </summary>
        class FriendlyNamesCacheItem
        {
            #region Private Fields

            string attributeName;
            string friendlyName;
            Dictionary<string, string> specificNames;

            #endregion

            #region Public Properties

            public string AttributeName
            {
                get { return attributeName; }
            }

            public string FriendlyName
            {
                get { return friendlyName; }
            }

            public string GetSpecificFriendlyName(string objectClass)
            {
                // specificNames stays null when the element had no specificFriendlyName children.
                if (specificNames == null)
                    return null;

                if (!specificNames.ContainsKey(objectClass))
                    return null;

                return specificNames[objectClass];
            }

            #endregion

            #region Public Methods

            public void ReadXml(XmlReader reader)
            {
                // Child order is fixed: ldapName, friendlyName, then any specificFriendlyName
                // elements, then an optional origin. The named ReadElementString calls throw
                // XmlException if the first two are missing or out of order.
                reader.ReadStartElement(elementFriendlyNameItem, XmlSerializationHelper.DaldalioAttributeFriendlyNamesNamespace);
                reader.MoveToContent();

                attributeName = reader.ReadElementString(elementLdapName,
                    XmlSerializationHelper.DaldalioAttributeFriendlyNamesNamespace);
                reader.MoveToContent();

                friendlyName = reader.ReadElementString(elementFriendlyName,
                    XmlSerializationHelper.DaldalioAttributeFriendlyNamesNamespace);
                reader.MoveToContent();

                if (reader.NodeType == XmlNodeType.Element &&
                    reader.LocalName == elementSpecificFriendlyName &&
                    reader.NamespaceURI == XmlSerializationHelper.DaldalioAttributeFriendlyNamesNamespace)
                {
                    specificNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                    while (reader.NodeType == XmlNodeType.Element &&
                        reader.LocalName == elementSpecificFriendlyName &&
                        reader.NamespaceURI == XmlSerializationHelper.DaldalioAttributeFriendlyNamesNamespace)
                    {
                        // The objectClass attribute must be read before ReadElementString, which
                        // moves the reader off the start tag.
                        string objectClass = XmlSerializationHelper.ReadStringAttribute(reader, attrObjectClass, null, true);

                        string text = reader.ReadElementString();

                        // Object-class keys are case-insensitive, and a repeated class keeps its
                        // first text and logs a warning.
                        if (specificNames.ContainsKey(objectClass))
                        {
                            string msg = ExceptionHelper.FormatMessage(
                                Adsi.Resources.Strings.ErrorMoreOneFriendlyNameAttrObjectClassTemplate,
                                attributeName, objectClass);
                            Logger.Log(MessageType.Warning, msg);
                        }
                        else
                        {
                            specificNames.Add(objectClass, text);
                        }

                        reader.MoveToContent();
                    }
                }

                // ignore origin node
                reader.MoveToContent();
                // The origin content is read and discarded so that ReadEndElement finds the item's
                // end tag.
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.LocalName == elementOrigin &&
                    reader.NamespaceURI == XmlSerializationHelper.DaldalioAttributeFriendlyNamesNamespace)
                {
                    reader.ReadElementString(elementOrigin, XmlSerializationHelper.DaldalioAttributeFriendlyNamesNamespace);
                    reader.MoveToContent();
                }

                // This leaves the reader on the next sibling, which the loop in the outer ReadXml
                // then tests.
                reader.ReadEndElement();
                reader.MoveToContent();
            }

            #endregion
        }
    }
}
