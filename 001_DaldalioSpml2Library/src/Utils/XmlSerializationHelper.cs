/*
 * Serializes an object with XmlSerializer, declaring the namespace from the type's XmlRoot
 * attribute as the default namespace. Each type's namespace lookup is cached in a shared
 * dictionary that is guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Utils
{
    internal static class XmlSerializationHelper
    {
        public const string UtcDateTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";

        /// <summary>
        /// Only types that carry an XmlRoot attribute are added to this map, so any other type is
        /// looked up by reflection on every call.
        /// </summary>
        private static IDictionary<Type, string> typeToXmlNamespaceMap =
            new Dictionary<Type, string>();

        static public void SerializeObject(object value, XmlWriter output)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            Type valueType = value.GetType();
            // The lock makes the check and the add a single step, so two threads cannot add the
            // same type twice.
            lock (typeToXmlNamespaceMap)
            {
                if (typeToXmlNamespaceMap.ContainsKey(valueType))
                {
                    // An empty prefix makes this namespace the default xmlns on the root element.
                    namespaces.Add(
                        "", typeToXmlNamespaceMap[valueType]);
                }
                else
                {
                    object[] attributes = valueType.GetCustomAttributes(
                        typeof(XmlRootAttribute), true);
                    if (attributes.Length != 0)
                    {
                        XmlRootAttribute xRoot = attributes[0] as XmlRootAttribute;
                        if (xRoot != null)
                        {
                            namespaces.Add("", xRoot.Namespace);
                            typeToXmlNamespaceMap.Add(valueType, xRoot.Namespace);
                        }
                    }
                }
            }
            XmlSerializer xmlSerializer =
                new XmlSerializer(value.GetType());
            xmlSerializer.Serialize(output, value, namespaces);
        }
    }
}
