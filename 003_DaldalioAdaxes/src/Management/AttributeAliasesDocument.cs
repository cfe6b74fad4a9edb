/*
 * Converts attribute aliases, each an alias name mapped to a list of LDAP attribute names, between
 * IAdmAttributeAlias arrays and an XML document in the attributeAliases namespace. Reading goes
 * through XmlSerializationHelper into AliasElement objects and then ToAdmAttributeAliases, which
 * trims names. Writing builds AliasElement objects from the interface values and serializes them
 * without an XML declaration. Defaults come from an XML resource embedded in this assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management
{
    [XmlRoot(ElementName = "aliases", Namespace = "http://daldalio.com/2007/LDAP/attributeAliases")]
	public class AttributeAliasesDocument
	{
        private AliasElement[] aliases;

        /// <summary>
        /// Must match the manifest name of the embedded resource; ReadDefault passes it to
        /// GetManifestResourceStream unchanged.
        /// </summary>
        private const string DefaultAliasesResourceName = "Daldalio.Adaxes.Management.Data.AttributeAliasesDefault.xml";

        [XmlElement(ElementName = "alias", Namespace = "http://daldalio.com/2007/LDAP/attributeAliases")]
        public AliasElement[] Aliases
        {
			get { return this.aliases; }
			set { this.aliases = value; }
		}

        public static IAdmAttributeAlias[] ReadDefault()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(DefaultAliasesResourceName))
            {
                return XmlSerializationHelper.DeserializeObjectByXmlSerializer<AttributeAliasesDocument>(stream).ToAdmAttributeAliases();
            }
        }

        /// <summary>
        /// Null or empty input gives an empty array rather than null, so callers can iterate the
        /// result directly.
        /// </summary>
        public static IAdmAttributeAlias[] Deserialize(string xmlDocument)
        {
            if (string.IsNullOrEmpty(xmlDocument))
            {
                return Array.Empty<IAdmAttributeAlias>();
            }

            return XmlSerializationHelper.DeserializeObjectByXmlSerializer<AttributeAliasesDocument>(xmlDocument).ToAdmAttributeAliases();
        }

        /// <summary>
        /// Skips aliases with no name and drops empty attribute names, trimming neither. If nothing
        /// is left, including for null input, it returns null instead of an empty document;
        /// Deserialize turns that null back into an empty array.
        /// </summary>
        public static string Serialize(IAdmAttributeAlias[] aliases)
        {
            var items = new List<AliasElement>();

            if (aliases != null)
            {
                for (int i = 0; i < aliases.Length; i++)
                {
                    var alias = aliases[i];
                    if (string.IsNullOrEmpty(alias.AliasName))
                    {
                        continue;
                    }

                    var aliasElement = new AliasElement
                    {
                        Name = alias.AliasName,
                        AttributeNames = alias.AttributeNames.Where(x => !string.IsNullOrEmpty(x)).ToArray()
                    };

                    items.Add(aliasElement);
                }
            }

            if (items.Count == 0)
            {
                return null;
            }

            var document = new AttributeAliasesDocument
            {
                Aliases = items.ToArray()
            };

            return XmlSerializationHelper.SerializeObjectByXmlSerializer(document, omitXmlDeclaration: true);
        }

        /// <summary>
        /// Trims the alias name and each attribute name, then drops attribute names that are empty
        /// after trimming, so " mail " becomes "mail" and "  " is removed. Aliases are neither
        /// filtered by name nor deduplicated here.
        /// </summary>
        private IAdmAttributeAlias[] ToAdmAttributeAliases()
        {
            var attributes = new List<IAdmAttributeAlias>();
            if (this.aliases != null)
            {
                foreach (var alias in this.aliases)
                {
                    var admItem = new AdmAttributeAlias();
                    admItem.AliasName = EnsureTrimmed(alias.Name);

                    if (alias.AttributeNames != null)
                    {
                        var names = new List<string>(alias.AttributeNames.Length);
                        foreach (var name in alias.AttributeNames)
                        {
                            var ldapName = EnsureTrimmed(name);
                            if (!string.IsNullOrEmpty(ldapName))
                            {
                                names.Add(ldapName);
                            }
                        }

                        admItem.AttributeNames = names.ToArray();
                    }

                    attributes.Add(admItem);
                }
            }

            return attributes.ToArray();
        }

        private static string EnsureTrimmed(string str)
        {
            return str == null ? null : str.Trim();
        }

        /// <summary>
        /// One alias element: the name attribute plus one attributeName child per attribute name.
        /// </summary>
        public class AliasElement
        {
            private string name;
            private string[] attributeNames;

            [XmlAttribute(AttributeName = "name")]
            public string Name
            {
                get { return this.name; }
                set { this.name = value; }
            }

            [XmlElement(ElementName = "attributeName", Namespace = "http://daldalio.com/2007/LDAP/attributeAliases")]
            public string[] AttributeNames
            {
                get { return this.attributeNames; }
                set { this.attributeNames = value; }
            }
        }
    }
}
