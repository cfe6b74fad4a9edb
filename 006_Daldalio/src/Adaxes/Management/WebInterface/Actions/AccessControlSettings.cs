/*
 * Holds an access-control setting made of a type plus two lists of object references, one allowed
 * and one denied, and moves it between three forms: XML through IXmlSerializable, DTOs for the web
 * layer, and resolved references after deserialization. The private arrays are the only state, and
 * null there means "not set", which is kept apart from an empty list. The public properties hide
 * that difference by returning empty copies. ReadXml fills the arrays from "allowed"/"denied"
 * child elements, and AfterDeserialization then queues the same arrays for resolving, so
 * references are resolved only after reading. The server variants of the DTO methods also carry
 * plain host names for references that point at no known object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Utils;
using DaldalioXmlSerializationHelper = Daldalio.Adaxes.Utils.XmlSerializationHelper;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
    [XmlRoot("accessControlSettings", Namespace = ns)]
    public class AccessControlSettings : ConfigurationSettingsContainer, IXmlSerializable
    {
        /// <summary>
        /// Namespace used for the root, the attribute and every child element written or read here.
        /// </summary>
        private const string ns = "http://daldalio.com/adaxes";

        private const string accessControlTypeAttrName = "accessControlType";

        private const string allowedElementName = "allowed";
        private const string deniedElementName = "denied";
        private const string addElementName = "add";
        #region Properties

        /// <summary>
        /// Read from and written to the "accessControlType" attribute, not a child element.
        /// </summary>
        private AccessControlType accessControlType;

        public AccessControlType AccessControlType
        {
            get { return this.accessControlType; }
            set { this.accessControlType = value; }
        }

        /// <summary>
        /// Null means the list was never set, so WriteXml omits the "allowed" element and
        /// AfterDeserialization queues nothing; an empty array still writes an empty element.
        /// </summary>
        private AdmObjectReference[] allowedSpecificItems;

        public IAdmObjectReference[] AllowedSpecificItems
        {
            get
            {
                if (this.allowedSpecificItems == null)
                {
                    return Array.Empty<IAdmObjectReference>();
                }
                // ToArray builds a new array on every read, so changing the returned array does
                // not change the stored references; assign the property to change them.
                return this.allowedSpecificItems.Cast<IAdmObjectReference>().ToArray();
            }
            // Goes through ConvertToAdmObjectReferences, so null input stays null and null entries
            // are dropped.
            set { this.allowedSpecificItems = ConvertToAdmObjectReferences(value); }
        }

        /// <summary>
        /// Same null-versus-empty rule as the allowed list, applied to the "denied" element.
        /// </summary>
        private AdmObjectReference[] deniedSpecificItems;

        public IAdmObjectReference[] DeniedSpecificItems
        {
            get
            {
                if (this.deniedSpecificItems == null)
                {
                    return Array.Empty<IAdmObjectReference>();
                } 
                return this.deniedSpecificItems.Cast<IAdmObjectReference>().ToArray();
            }
            set { this.deniedSpecificItems = ConvertToAdmObjectReferences(value); }
        }
        #endregion
        public AccessControlSettingsDto ToDto(WebInterfaceConvertToDtoOptions options)
        {
            // Both lists go through ObjectRefsToDto, so resolved references are filtered the same
            // way for allowed and denied.
            return new AccessControlSettingsDto
            {
                Type = this.AccessControlType,
                AllowedSpecificItems = ObjectRefsToDto(this.AllowedSpecificItems, options),
                DeniedSpecificItems = ObjectRefsToDto(this.DeniedSpecificItems, options)
            };
        }

        public AccessControlForServersSettingsDto ToDtoForServers(WebInterfaceConvertToDtoOptions options)
        {
            return new AccessControlForServersSettingsDto
            {
                Type = this.AccessControlType,
                AllowedSpecificItems = ToDtoForServers(this.AllowedSpecificItems, options),
                DeniedSpecificItems = ToDtoForServers(this.DeniedSpecificItems, options)
            };
        }

        /// <summary>
        /// Builds the server form of a list: a reference that IsUnknown reports as unknown becomes
        /// a host-name entry, and any other reference becomes an object entry that passes the same
        /// filter as ObjectRefsToDto.
        /// </summary>
        private AccessControlForServersItemDto[]? ToDtoForServers(IAdmObjectReference[]? references, WebInterfaceConvertToDtoOptions options)
        {
            if(references == null)
                return null;
            var list = new List<AccessControlForServersItemDto>(references.Length);
            for (int i = 0; i < references.Length; i++)
            {
                var item = references[i];
                // For an unknown reference the filter below is skipped, so host-name entries are
                // always returned.
                if (item.IsUnknown(out var fqdn))
                {
                    list.Add(new AccessControlForServersItemDto { ServerHostName = fqdn });
                }
                else
                {
                    var objRef = AdmObjectReference.ToAdmObjectReference(references[i]);
                    // An item is kept when the caller asks for unavailable references, when it is
                    // not a real directory object, or when resolving found it (SearchResult set);
                    // a real object that was not found is dropped.
                    if (options.HasFlag(WebInterfaceConvertToDtoOptions.ReturnReferencesToUnavailableObjects)
                        || !objRef.IsRealObject
                        || objRef.SearchResult != null)
                    {
                        list.Add(new AccessControlForServersItemDto { Object = item.ToDto(Adsi.Utils.ServiceContext.Instance) });
                    }
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Output can be shorter than input, for example three references with one unresolved real
        /// object give two DTOs unless ReturnReferencesToUnavailableObjects is set.
        /// </summary>
        private static DirectoryObjectReferenceDto[]? ObjectRefsToDto(IAdmObjectReference[]? admRefs, WebInterfaceConvertToDtoOptions options)
        {
            if (admRefs == null)
                return null;
            var list = new List<DirectoryObjectReferenceDto>(admRefs.Length);
            for (int i = 0; i < admRefs.Length; i++)
            {
                var objRef = AdmObjectReference.ToAdmObjectReference(admRefs[i]);
                if (options.HasFlag(WebInterfaceConvertToDtoOptions.ReturnReferencesToUnavailableObjects)
                        || !objRef.IsRealObject
                        || objRef.SearchResult != null)
                {
                    list.Add(objRef.ToDto(Adsi.Utils.ServiceContext.Instance));
                }
            }

            return list.ToArray();
        }

		/// <summary>
		/// Replaces both lists outright; a null list in the DTO stores null, which WriteXml then
		/// omits.
		/// </summary>
		public void FromDto(AccessControlSettingsDto dto)
        {
            this.AccessControlType = dto.Type;
            this.AllowedSpecificItems = FromDto(dto.AllowedSpecificItems);
            this.DeniedSpecificItems = FromDto(dto.DeniedSpecificItems);
        }

		public void FromDto(AccessControlForServersSettingsDto dto)
        {
            this.AccessControlType = dto.Type;
            // Overload resolution picks the server-item FromDto here, because the DTO lists are
            // AccessControlForServersItemDto arrays.
            this.AllowedSpecificItems = FromDto(dto.AllowedSpecificItems);
            this.DeniedSpecificItems = FromDto(dto.DeniedSpecificItems);
        }

		/// <summary>
		/// Builds one new reference per DTO item, keeping order and count; null input returns null.
		/// </summary>
		private static IAdmObjectReference[]? FromDto(DirectoryObjectReferenceDto[]? dtoItems)
        {
            if (dtoItems == null)
                return null;

            var result = new IAdmObjectReference[dtoItems.Length];
            for (int i = 0; i < dtoItems.Length; i++)
            {
                var reference = new AdmObjectReference();
                reference.FromDto(dtoItems[i]);
                result[i] = reference;
            }
            return result;
        }

        /// <summary>
        /// Reverses ToDtoForServers: a non-empty host name becomes a reference holding only
        /// UnknownObjectId, an item with an object becomes a normal reference, and an item with
        /// neither is skipped.
        /// </summary>
        private static IAdmObjectReference[]? FromDto(AccessControlForServersItemDto[]? items)
        {
            if (items == null)
                return null;

            var list = new List<IAdmObjectReference>(items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                var item = items[i];
                AdmObjectReference objectReference;
                // The host name wins when an item carries both a host name and an object.
                if (!string.IsNullOrEmpty(item.ServerHostName))
                {
                    objectReference = new AdmObjectReference
                    {
                        UnknownObjectId = item.ServerHostName
                    };
                }
                else
                {
                    if (item.Object == null)
                        continue;
                    objectReference = new AdmObjectReference();
                    objectReference.FromDto(item.Object);
                }
                list.Add(objectReference);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Writes an element with one "add" child per reference, each holding the reference's
        /// serialized string; a null sequence writes the element with no children.
        /// </summary>
        private static void WriteObjectReferences(
            XmlWriter writer,
            string elementName,
            IEnumerable<AdmObjectReference>? objectReferences)
        {
            if (objectReferences == null)
                objectReferences = Array.Empty<AdmObjectReference>();
            writer.WriteStartElement(elementName, ns);
            foreach (var reference in objectReferences)
            {
                string serializedReference = reference.Serialize();
                writer.WriteElementString(addElementName, ns, serializedReference);
            }
            writer.WriteEndElement();
        }

        private static AccessControlType ReadAccessControlType(XmlReader reader, string attrName)
        {
            // When the helper returns no value, GetValueOrDefault gives 0, so the type becomes the
            // enum's zero value.
            return (AccessControlType)DaldalioXmlSerializationHelper.ReadInt32Attribute(reader, attrName, ns, false).GetValueOrDefault();
        }

        /// <summary>
        /// Reads object references having the same local names. 
        /// </summary>
        private static AdmObjectReference[] ReadObjectReferences(XmlReader reader)
        {
            if (reader.IsEmptyElement)
                return Array.Empty<AdmObjectReference>();

            var elementName = reader.LocalName;
            var references = new List<AdmObjectReference>();
            while (!reader.EOF)
            {
                // Names are compared ignoring case, so "Allowed" and "allowed" end the same list.
                if (reader.NodeType == XmlNodeType.EndElement
                    && StringComparer.OrdinalIgnoreCase.Equals(elementName, reader.LocalName))
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element
                    && StringComparer.OrdinalIgnoreCase.Equals(reader.LocalName, addElementName))
                {
                    // ReadElementString moves the reader past the "add" element, which is why the
                    // loop continues without calling Read.
                    string serializedReference = reader.ReadElementString();
                    // Empty "add" elements are skipped and give no reference.
                    if (!string.IsNullOrEmpty(serializedReference))
                    {
                        var reference = new AdmObjectReference(serializedReference);
                        references.Add(reference);
                    }

                    continue;
                }

                // Steps over anything else, including the list's own start tag on the first pass.
                reader.Read();
            }

            return references.ToArray();
        }

        /// <summary>
        /// Null input gives null, empty gives empty, and null entries are dropped, so [a, null, b]
        /// gives two references.
        /// </summary>
        private static AdmObjectReference[]? ConvertToAdmObjectReferences(IAdmObjectReference[]? value)
        {
            if (value == null)
                return null;

            if (value.Length == 0)
                return Array.Empty<AdmObjectReference>();

            var references = new List<AdmObjectReference>(value.Length);
            foreach (var item in value)
            {
                if (item != null)
                    references.Add(AdmObjectReference.ToAdmObjectReference(item));
            }

            return references.ToArray();
        }
        #region ConfigurationSettingsContainer

        /// <summary>
        /// Overridable hook that decides how each list is handed to the resolving context; by
        /// default both go in unchanged.
        /// </summary>
        internal virtual void AddObjectReferencesToResolving(AdmObjectReference[] objRefs, IAfterDeserializationContext context)
        {
            context.AddAdmObjectReferencesToResolve(objRefs);
        }

        internal override void AfterDeserialization(IAfterDeserializationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            // The base runs first, then this container's own references are queued.
            base.AfterDeserialization(context);

            if (this.allowedSpecificItems != null)
            {
                AddObjectReferencesToResolving(this.allowedSpecificItems, context);
            }
            if (this.deniedSpecificItems != null)
            {
                AddObjectReferencesToResolving(this.deniedSpecificItems, context);
            }
        }

        #endregion

        #region IXmlSerializable members

        /// <summary>
        /// Returns null, as IXmlSerializable expects when no schema is supplied.
        /// </summary>
        public XmlSchema? GetSchema()
        {
            return null;
        }

        /// <summary>
        /// The reader must be on the container's start element; on return it is past that element.
        /// Lists whose elements are missing keep their current field values.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            if (reader.NodeType != XmlNodeType.Element)
                throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, nameof(reader));

            // The attribute is read before the reader moves, because it belongs to the current
            // element.
            this.accessControlType = ReadAccessControlType(reader, accessControlTypeAttrName);

            // A self-closing container has no children; Read moves past it and both lists stay as
            // they were.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            var containerElementName = reader.LocalName;
            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.EndElement
                    && StringComparer.OrdinalIgnoreCase.Equals(containerElementName, reader.LocalName))
                {
                    // Consumes the container's end tag so the caller's reader is on the next node.
                    reader.Read();
                    return;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(allowedElementName, reader.LocalName))
                    {
                        allowedSpecificItems = ReadObjectReferences(reader);
                        // ReadObjectReferences leaves the reader on the list's end tag, or on an
                        // empty list element, and this Read moves past it.
                        reader.Read();
                        continue;
                    }

                    if (StringComparer.OrdinalIgnoreCase.Equals(deniedElementName, reader.LocalName))
                    {
                        deniedSpecificItems = ReadObjectReferences(reader);
                        reader.Read();
                        continue;
                    }
                }

                // Unrecognized nodes are stepped over one at a time, so the children of an unknown
                // element are scanned as well.
                reader.Read();
            }
        }

        /// <summary>
        /// Writes only the attribute and child elements; the enclosing element is written by the
        /// caller, as IXmlSerializable requires.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            // The type is written as its integer value, which ReadAccessControlType casts back.
            DaldalioXmlSerializationHelper.WriteIntAttribute(writer, accessControlTypeAttrName, ns, (int)this.accessControlType);
            if (this.allowedSpecificItems != null)
            {
                WriteObjectReferences(writer, allowedElementName, this.allowedSpecificItems);
            }

            if (this.deniedSpecificItems != null)
            {
                WriteObjectReferences(writer, deniedElementName, this.deniedSpecificItems);
            }
        }
        #endregion
    }
}
