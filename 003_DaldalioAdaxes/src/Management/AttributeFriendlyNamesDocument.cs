/*
 * Converts attribute friendly names between IAdmAttributeFriendlyNames arrays and an XML document
 * in the friendlyNames namespace. Each friendlyNameItem holds an attribute's LDAP name, its
 * generic friendly name and any number of object class specific names. These are read into
 * FriendlyNameItemElement and ObjectClassSpecificFriendlyNameElement and then into
 * AdmAttributeFriendlyNames objects. Strings are trimmed only when reading; writing filters out
 * incomplete entries instead. Default names for a language come from a per-language XML resource
 * embedded in this assembly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management
{
    [XmlRoot(ElementName = "friendlyNames", Namespace = "http://daldalio.com/2008/LDAP/friendlyNames")]
    public class AttributeFriendlyNamesDocument
    {
        /// <summary>
        /// Language codes in the three-letter form that the resource names use, such as deu.
        /// </summary>
        internal static readonly string[] DefaultLanguages = new[] { "eng", "deu", "fra" };

        private FriendlyNameItemElement[] items;

        private const string DefaultFriendlyNamesResourceNameTemplate = "Daldalio.Adaxes.Management.Data.AttributeFriendlyNames.{0}.xml";

        [XmlElement(ElementName = "friendlyNameItem", Namespace = "http://daldalio.com/2008/LDAP/friendlyNames")]
        public FriendlyNameItemElement[] Items
        {
            get { return this.items; }
            set { this.items = value; }
        }

        public static IAdmAttributeFriendlyNames[] ReadDefault(string language)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(language, "language");

            // For example, "deu" gives the resource
            // "Daldalio.Adaxes.Management.Data.AttributeFriendlyNames.deu.xml".
            var resourceName = string.Format(CultureInfo.InvariantCulture, DefaultFriendlyNamesResourceNameTemplate, language);
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                // A language with no embedded resource yields an empty array, not an exception, so
                // an unsupported language simply has no defaults.
                if (stream == null)
                {
                    return Array.Empty<IAdmAttributeFriendlyNames>();
                }

                return XmlSerializationHelper.DeserializeObjectByXmlSerializer<AttributeFriendlyNamesDocument>(stream).ToAdmAttributeFriendlyNames();
            }
        }

        /// <summary>
        /// Null or empty input gives an empty array rather than null.
        /// </summary>
        public static IAdmAttributeFriendlyNames[] Deserialize(string xmlDocument)
        {
            if (string.IsNullOrEmpty(xmlDocument))
            {
                return Array.Empty<IAdmAttributeFriendlyNames>();
            }

            return XmlSerializationHelper.DeserializeObjectByXmlSerializer<AttributeFriendlyNamesDocument>(xmlDocument).ToAdmAttributeFriendlyNames();
        }

        /// <summary>
        /// Items without an attribute name are skipped; a null generic friendly name is kept. When
        /// nothing remains, including for null input, it returns null instead of an empty document,
        /// which Deserialize turns back into an empty array.
        /// </summary>
        public static string Serialize(IAdmAttributeFriendlyNames[] friendlyNamesArray)
        {
            var items = new List<FriendlyNameItemElement>();

            if (friendlyNamesArray != null)
            {
                foreach (var item in friendlyNamesArray)
                {
                    if (string.IsNullOrEmpty(item.AttributeName))
                    {
                        continue;
                    }

                    var names = new FriendlyNameItemElement
                    {
                        LdapName = item.AttributeName, 
                        FriendlyName = item.GenericFriendlyName,
                        SpecificFriendlyNames = ToElements(item.TypeSpecificFriendlyNames),
                    };

                    items.Add(names);

                }
            }

            if (items.Count == 0)
            {
                return null;
            }

            // Assigns the field behind Items directly, which has the same effect as setting the
            // property.
            var document = new AttributeFriendlyNamesDocument
            {
                items = items.ToArray()
            };

            return XmlSerializationHelper.SerializeObjectByXmlSerializer(document, omitXmlDeclaration: true);
        }

        /// <summary>
        /// Converts every element in document order with no filtering, so items with an empty LDAP
        /// name or duplicates reach the caller.
        /// </summary>
        private IAdmAttributeFriendlyNames[] ToAdmAttributeFriendlyNames()
        {
            var attributes = new List<IAdmAttributeFriendlyNames>();
            if (this.items != null)
            {
                foreach (var friendlyNames in this.items)
                {
                    attributes.Add(friendlyNames.ToAdmFriendlyNames());
                }
            }

            return attributes.ToArray();
        }

        /// <summary>
        /// Keeps a pair only when both object type and friendly name are non-empty; for example, an
        /// entry with object type "user" and a null name is dropped. Values are not trimmed here.
        /// </summary>
        private static ObjectClassSpecificFriendlyNameElement[] ToElements(IAdmTypeSpecificAttributeFriendlyName[] typeSpecificFriendlyNames)
        {
            var result = new List<ObjectClassSpecificFriendlyNameElement>();

            foreach (var item in typeSpecificFriendlyNames)
            {
                if (!string.IsNullOrEmpty(item.ObjectType) && !string.IsNullOrEmpty(item.FriendlyName))
                {
                    var element = new ObjectClassSpecificFriendlyNameElement
                    {
                        ObjectClass = item.ObjectType,
                        FriendlyName = item.FriendlyName
                    };

                    result.Add(element);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns null for null rather than throwing; FriendlyNameItemElement.ToAdmFriendlyNames
        /// uses it for every string it reads.
        /// </summary>
        private static string EnsureTrimmed(string str)
        {
            return str == null ? null : str.Trim();
        }

        /// <summary>
        /// One friendlyNameItem element: ldapName and friendlyName children and zero or more
        /// specificFriendlyName children.
        /// </summary>
        public class FriendlyNameItemElement
        {
            private string ldapName;
            private string friendlyName;
            private ObjectClassSpecificFriendlyNameElement[] specificFriendlyNames;

            [XmlElement(ElementName = "ldapName", Namespace = "http://daldalio.com/2008/LDAP/friendlyNames")]
            public string LdapName
            {
                get { return this.ldapName; }
                set { this.ldapName = value; }
            }

            [XmlElement(ElementName = "friendlyName", Namespace = "http://daldalio.com/2008/LDAP/friendlyNames")]
            public string FriendlyName
            {
                get { return this.friendlyName; }
                set { this.friendlyName = value; }
            }

            [XmlElement(ElementName = "specificFriendlyName", Namespace = "http://daldalio.com/2008/LDAP/friendlyNames")]
            public ObjectClassSpecificFriendlyNameElement[] SpecificFriendlyNames
            {
                get { return this.specificFriendlyNames; }
                set { this.specificFriendlyNames = value; }
            }

            /// <summary>
            /// Trims the LDAP name, the generic name and both parts of each specific name, but
            /// keeps specific entries that are empty after trimming, unlike ToElements when
            /// writing.
            /// </summary>
            internal IAdmAttributeFriendlyNames ToAdmFriendlyNames()
            {
                var objectClassSpecificFriendlyNames = new List<IAdmTypeSpecificAttributeFriendlyName>();
                if (this.specificFriendlyNames != null)
                {
                    foreach (var friendlyName in this.specificFriendlyNames)
                    {
                        IAdmTypeSpecificAttributeFriendlyName item = new AdmTypeSpecificAttributeFriendlyName(
                            EnsureTrimmed(friendlyName.ObjectClass),
                            EnsureTrimmed(friendlyName.FriendlyName));

                        objectClassSpecificFriendlyNames.Add(item);
                    }
                }

                return new AdmAttributeFriendlyNames(EnsureTrimmed(this.ldapName), EnsureTrimmed(this.friendlyName), objectClassSpecificFriendlyNames.ToArray());
            }
        }

        /// <summary>
        /// Serialized as a specificFriendlyName element whose objectClass attribute holds the class
        /// and whose text holds the name, for example objectClass="user" with the name as element
        /// content.
        /// </summary>
        public class ObjectClassSpecificFriendlyNameElement
        {
            private string objectClass;
            private string friendlyName;

            [XmlAttribute(AttributeName = "objectClass")]
            public string ObjectClass
            {
                get { return this.objectClass; }
                set { this.objectClass = value; }
            }

            [XmlText]
            public string FriendlyName
            {
                get { return this.friendlyName; }
                set { this.friendlyName = value; }
            }
        }
    }
}
