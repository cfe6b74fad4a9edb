/*
 * Builds the configuration section that maps directory object classes to wrapper types.
 * ConfigurationManager creates it through IXmlSerializable: ReadXml reads the orphaned-object
 * lifetime from the root element, then scans for map elements. Each link entry inside a map is
 * checked: its type is resolved by name, must implement three required interfaces, must not be
 * abstract and must have a public (AdmObjectInfo, AdmSearchResult) constructor. An entry that
 * passes is stored in a case-insensitive dictionary keyed by object class. When an entry raises
 * InitializationException, that error is logged, the entry is skipped and reading goes on. Current
 * loads the section once and then returns the cached instance.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Contains overridden settings.
    /// </summary>
    [XmlRoot("adsi", Namespace = "http://vendor.example/directory/config")]
    [XmlSchemaProvider("GetSchema")]
    public class AdsiConfig : IXmlSerializable
    {
        #region Section Name, Element Names And Attribute Names

        /// <summary>
        /// Used both as the key for ConfigurationManager.GetSection in Current and as the section
        /// name in parse-failure log messages.
        /// </summary>
        private const string sectionName = "daldalio.adaxes/adsi";

        #region Element Names

        private const string elementObjectClassesToAdsObjectsMaps = "objectClassesToAdsObjectsMap";
        private const string elementObjectClassToAdsObjectLink = "objectClassToAdsObjectLink";

        #endregion

        #region Attribute Names

        private const string attributeObjectClass = "objectClass";
        private const string attributeAdsObject = "adsObject";
        private const string attributeExtendingObjectClass = "extendingObjectClass";
        private const string attributeAuxilaryObjectClasses = "auxiliaryObjectClasses";
        /// <summary>
        /// The auxiliary class list is split on this character with no trimming, so "a,b" gives
        /// ["a","b"] while "a, b" gives ["a"," b"].
        /// </summary>
        private const char attributeAuxilaryObjectClassesSeparator = ',';
        /// <summary>
        /// An attribute of the root element, read as a TimeSpan; when it is absent the 180-day
        /// default applies.
        /// </summary>
        private const string attributeOrphanedExtendingObjectLifetime = "orphanedExtendingObjectLifetime";

        #endregion

        #endregion

        #region XSD Type Names

        private const string xsdTypeAdsiSection = "AdsiSection";

        #endregion

        #region IXmlSerializable methods

        /// <summary>
        /// Must return <c>null</c> as no schema is defined explicitly for this class.
        /// </summary>
        /// <returns><c>null</c>.</returns>
        public XmlSchema GetSchema()
        {
            // The XmlSchemaProvider attribute points the serializer at the static
            // GetSchema(XmlSchemaSet), so this instance method is not the schema source.
            return null;
        }

        /// <summary>
        /// Reads XML.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            // The reader is on the root element when ReadXml starts, so its attributes must be
            // read here, before the loop below moves past it.
            orphanedExtendingObjectLifetime = XmlSerializationHelper.ReadTimeSpanAttribute(reader,
                attributeOrphanedExtendingObjectLifetime, null, false) ?? OrphanedExtendingObjectLifetimeDefaultValue;

            // Read descends into child elements, so a map element is found at any depth; every
            // other node, including unknown elements, is passed over.
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element)
                    continue;

                if (reader.Name == elementObjectClassesToAdsObjectsMaps)
                {
                    // Consumes nodes up to the map's end tag. Several map elements all add to the
                    // same dictionary, and a class repeated across them is still rejected as a
                    // duplicate.
                    ReadObjectClassesToAdsObjectsMap(reader);
                }
            }
        }

        /// <summary>
        /// Writes XML.
        /// </summary>
        /// <exception cref="NotSupportedException">Writing is not supported.</exception>
        public void WriteXml(XmlWriter writer)
        {
            // Only reading is implemented.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns schema qualified name.
        /// </summary>
        /// <param name="schemas">XmlSchemaSet.</param>
        /// <returns>XmlQualifiedName.</returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            // Registers the shared configuration schema so that the type name returned below can
            // be resolved in it.
            schemas.Add(XmlSerializationHelper.AdaxesConfigSchema);

            // The XSD complex type that describes this element; it has to exist in the schema
            // added above.
            return new XmlQualifiedName(xsdTypeAdsiSection, "http://vendor.example/directory/config");
        }

        #endregion

        #region Current

        /// <summary>
        /// Lock object that lets only one thread load the section at a time.
        /// </summary>
        private static readonly object lockCurrent = new object();
        private static AdsiConfig current;

        /// <summary>
        /// Gets the current instance.
        /// </summary>
        public static AdsiConfig Current
        {
            get
            {
                // Double-checked: after the first successful load, callers skip the lock entirely.
                if (current == null)
                {
                    lock (lockCurrent)
                    {
                        if (current == null)
                        {
                            // The as cast yields null both when the section is absent and when its
                            // handler produced another type, and both cases are reported as
                            // missing. Because current stays null, every later call tries again
                            // and throws again.
                            current = ConfigurationManager.GetSection(sectionName) as AdsiConfig;
                            if (current == null)
                                throw new Configuration.ConfigurationSectionMissingException(sectionName);
                        }
                    }
                }

                return current;
            }
        }
        #endregion

        #region Public Members

        /// <summary>
        /// Keyed by object class name, with case-insensitive comparison set in the constructor.
        /// </summary>
        private Dictionary<string, ObjectClassInfo> objectClassesToConstructorsMap;
        private TimeSpan orphanedExtendingObjectLifetime;

        /// <summary>
        /// Used only for Constructor Link for parsing typeName.
        /// </summary>
        public AdsiConfig()
        {
            // OrdinalIgnoreCase makes "User" and "user" the same key, both for lookups and for
            // duplicate detection.
            objectClassesToConstructorsMap =
                new Dictionary<string, ObjectClassInfo>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Applied by ReadXml when the lifetime attribute is absent.
        /// </summary>
        private static readonly TimeSpan OrphanedExtendingObjectLifetimeDefaultValue = TimeSpan.FromDays(180);

        /// <summary>
        /// Gets lifetime of orphaned adsi object (adsi extending object instance of which requires a primary adsi
        /// object that no longer exists) in server related cache. Orphaned adsi object are automatically cleared
        /// from cache after the specified amount of time.
        /// </summary>
        public TimeSpan OrphanedExtendingObjectLifetime
        {
            get { return orphanedExtendingObjectLifetime; }
        }

        /// <summary>
        /// Gets info about concrete wrappers to which objects of abstract objects (classes) must be wrapped.
        /// </summary>
        public IDictionary<string, ObjectClassInfo> ObjectClassesToConstructorsMap
        {
            get
            {
                // Returns the internal dictionary itself, not a copy, so changes made through it
                // affect the shared Current instance.
                return objectClassesToConstructorsMap;
            }
        }

        #endregion

        #region Private Methods

        private void ReadObjectClassesToAdsObjectsMap(XmlReader reader)
        {
            // Returns on the map's end tag. If that tag is never reached, reading runs on to the
            // end of the document.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == elementObjectClassToAdsObjectLink)
                        {
                            try
                            {
                                // The reader indexer gives null for an absent attribute.
                                string objectClass = reader[attributeObjectClass];
                                string extendingObjectClass = reader[attributeExtendingObjectClass];
                                string auxilaryObjectClassesAttributeValue = reader[attributeAuxilaryObjectClasses];
                                string[] auxilaryObjectClasses = null;
                                // An absent or empty attribute leaves the auxiliary list null
                                // rather than an empty array.
                                if (!string.IsNullOrEmpty(auxilaryObjectClassesAttributeValue))
                                {
                                    auxilaryObjectClasses =
                                        auxilaryObjectClassesAttributeValue.Split(attributeAuxilaryObjectClassesSeparator);
                                }
                                // The type is resolved and validated before the duplicate check,
                                // so an invalid type is reported even on a repeated class.
                                ConstructorInfo constructorInfo =
                                    GetConstructorInfo(reader[attributeAdsObject]);
                                // The first entry for a class wins; a later entry for the same
                                // class, in any letter case, is logged and ignored.
                                if (!objectClassesToConstructorsMap.ContainsKey(objectClass))
                                {
                                    objectClassesToConstructorsMap.Add(
                                        objectClass,
                                        new ObjectClassInfo(constructorInfo, extendingObjectClass, auxilaryObjectClasses));
                                }
                                else
                                {
                                    throw new InitializationException(string.Format(CultureInfo.CurrentCulture,
                                        AdsiStrings.ErrorObjectClassSpecifiedTwiceTemplate,
                                        FormattedMessageUtils.EncloseObjectType(objectClass, false)));
                                }
                            }
                            catch (InitializationException error)
                            {
                                // Wraps the specific error in a generic parse failure that names
                                // the section. Logging instead of rethrowing lets the remaining
                                // links load.
                                Logger.Log(MessageType.Error, new InitializationException(
                                    string.Format(CultureInfo.CurrentCulture,
                                    Resources.Strings.ErrorFailedToParseConfigSectionTemplate, sectionName), error));
                            }
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Name == elementObjectClassesToAdsObjectsMaps)
                        {
                            return;
                        }
                        break;
                }
            }
        }

        private static ConstructorInfo GetConstructorInfo(string typeName)
        {
            // Type.GetType(string) resolves an assembly-qualified name, or a name in the calling
            // assembly or mscorlib, and returns null when nothing matches.
            Type adsiMapperType = Type.GetType(typeName);
            // Type object is retrieved as required for a Constructor Link
            if (adsiMapperType == null)
            {
                throw new InitializationException(ExceptionHelper.FormatMessage
                    (AdsiStrings.ErrorCanNotFindTypeTemplate, typeName));
            }

            // Checks if IAdmObject class included in the interfaces list
            CheckAdsObjectInterfaces(adsiMapperType);

            // Instances are created through the stored constructor, which an abstract type cannot
            // support.
            if (adsiMapperType.IsAbstract)
            {
                throw new InitializationException(ExceptionHelper.FormatMessage
                    (AdsiStrings.ErrorTypeIsAbstractTemplate, adsiMapperType));
            }
            // GetConstructor(Type[]) finds only a public instance constructor with exactly these
            // parameter types in this order.
            ConstructorInfo constructorInfo = adsiMapperType.GetConstructor(
                new Type[] { typeof(AdmObjectInfo), typeof(AdmSearchResult) });
            // attempts to retrive type information for constructor (Constructor Link)
            if (constructorInfo == null)
            {
                // Builds the expected signature for the error message, for example ".ctor(<full
                // AdmObjectInfo name>, <full AdmSearchResult name>)".
                System.Text.StringBuilder signatureString = new System.Text.StringBuilder();
                signatureString.Append(ConstructorInfo.ConstructorName);
                signatureString.Append("(");
                signatureString.Append(typeof(AdmObjectInfo));
                signatureString.Append(", ");
                signatureString.Append(typeof(AdmSearchResult));
                signatureString.Append(")");
                throw new InitializationException(string.Format(CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorTypeMustHaveConstructorTemplate, adsiMapperType, signatureString));
            }
            return constructorInfo;
        }

        private static void CheckAdsObjectInterfaces(Type typeToCheck)
        {
            bool isIAdsObjectReceived = false;
            bool isIADsPropertyInterfaceReceived = false;
            bool isIXmlSerializableReceived = false;
            // GetInterfaces includes interfaces inherited from base classes and from other
            // interfaces, so those count as implemented.
            Type[] interfaceTypes = typeToCheck.GetInterfaces();
            for (int i = 0; i < interfaceTypes.Length; ++i)
            {
                // Compares exact Type identity; each flag is set independently of the others.
                if (interfaceTypes[i] == typeof(IAdmObject))
                {
                    isIAdsObjectReceived = true;
                }
                else if (interfaceTypes[i] == typeof(Daldalio.Adaxes.Interop.Adsi.Cache.IADsPropertyList))
                {
                    isIADsPropertyInterfaceReceived = true;
                }
                else if (interfaceTypes[i] == typeof(System.Xml.Serialization.IXmlSerializable))
                {
                    isIXmlSerializableReceived = true;
                }
            }
            // The checks run in a fixed order, so only the first missing interface is reported.
            if (!isIAdsObjectReceived)
            {
                throw new InitializationException(ExceptionHelper.FormatMessage(Strings.ErrorObjectNotImplementInterfaceTemplate,
                    typeof(IAdmObject)));
            }
            if (!isIADsPropertyInterfaceReceived)
            {
                throw new InitializationException(ExceptionHelper.FormatMessage(Strings.ErrorObjectNotImplementInterfaceTemplate,
                    typeof(Daldalio.Adaxes.Interop.Adsi.Cache.IADsPropertyList)));
            }
            if (!isIXmlSerializableReceived)
            {
                throw new InitializationException(ExceptionHelper.FormatMessage(Strings.ErrorObjectNotImplementInterfaceTemplate,
                    typeof(System.Xml.Serialization.IXmlSerializable)));
            }
        }

        #endregion
    }
}
