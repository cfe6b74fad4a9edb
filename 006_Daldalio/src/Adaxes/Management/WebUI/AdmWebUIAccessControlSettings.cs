using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi;
using System.Collections;

namespace Daldalio.Adaxes.Management.WebUI
{
	/// <summary>
	/// Represents access control settings for users.
	/// </summary>
	/// <remarks>This is the default access control settings implementation.</remarks>
	[XmlRoot("accessControlSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUIAccessControlSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIAccessControlSettings, IXmlSerializable
	{
		/// <summary>
		/// Gets or sets the type of Access Control settings.
		/// </summary>
		public ADM_WEBUI_ACCESSCONTROLTYPE_ENUM AccessControlType
		{
			get { return accessControlType; }
			set { accessControlType = value; }
		}

		/// <summary>
		/// Gets or sets the array of objects that represent the allowed specific items.
		/// </summary>
		public IAdmObjectReference[] AllowedSpecificItems
		{
			get
			{
				// A null list reads as an empty array. The result is a new copy each time, so
				// editing it does not change the settings.
				return allowedSpecificItems == null ? new IAdmObjectReference[0] : allowedSpecificItems.Cast<IAdmObjectReference>().ToArray();
			}

			set
			{
				// Null entries are dropped. A null array is kept as null, and the writer then
				// omits the element altogether.
				allowedSpecificItems = AdmWebUIAccessControlSettings.ConvertToAdmObjectReferences(value);
			}
		}

		/// <summary>
		/// Gets or sets the array of objects that represent the denied specific items.
		/// </summary>
		public IAdmObjectReference[] DeniedSpecificItems
		{
			get
			{
				return deniedSpecificItems == null ? new IAdmObjectReference[0] : deniedSpecificItems.Cast<IAdmObjectReference>().ToArray();
			}

			set
			{
				deniedSpecificItems = AdmWebUIAccessControlSettings.ConvertToAdmObjectReferences(value);
			}
		}

		#region IXmlSerializable members

		/// <summary>
		/// Returns null because we do not require any schema in our XML serialization.
		/// </summary>
		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Generates an object from its XML representation.
		/// </summary>
		/// <param name="reader"></param>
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

			// The attribute is read before the empty-element check, so <accessControlSettings
			// accessControlType="1"/> still sets the type. A missing attribute yields 0.
			accessControlType = ReadAccessControlType(reader, accessControlTypeAttrName);

			if (reader.IsEmptyElement)
			{
				return;
			}

			// The loop scans until the matching end tag, ignoring case. Unknown elements are
			// skipped, and a repeated allowed or denied element replaces the earlier list.
			string parentTagName = reader.LocalName;
			while (!reader.EOF)
			{
				if (reader.NodeType == XmlNodeType.EndElement
					&& string.Equals(parentTagName, reader.LocalName, StringComparison.OrdinalIgnoreCase))
				{
					break;
				}

				if (reader.NodeType == XmlNodeType.Element)
				{
					if (string.Equals(allowedElementName, reader.LocalName, StringComparison.OrdinalIgnoreCase))
					{
						allowedSpecificItems = ReadObjectReferences(reader);
						// This moves past the end tag of the list, where ReadObjectReferences
						// stopped.
						reader.Read();
						continue;
					}

					if (string.Equals(deniedElementName, reader.LocalName, StringComparison.OrdinalIgnoreCase))
					{
						deniedSpecificItems = ReadObjectReferences(reader);
						reader.Read();
						continue;
					}
				}

				reader.Read();
			}
		}

		/// <summary>
		/// Converts an object into its XML representation.
		/// </summary>
		/// <param name="writer"></param>
		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// access control type - add as an attribute of the parent tag
			XmlSerializationHelper.WriteIntAttribute(writer, accessControlTypeAttrName, ns, (int)accessControlType);

			// A null list is not written at all, and it reads back as null. An empty list is
			// written as an empty element and reads back as an empty array.
			if (allowedSpecificItems != null)
			{
				WriteObjectReferences(writer, allowedElementName, allowedSpecificItems);
			}

			if (deniedSpecificItems != null)
			{
				WriteObjectReferences(writer, deniedElementName, deniedSpecificItems);
			}
		}

		#endregion IXmlSerializable members

		#region IAfterDeserialization members

		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Base containers are processed before this type's references are queued.
			base.AfterDeserialization(context);

			if (allowedSpecificItems != null)
			{
				AddObjectReferencesToResolving(allowedSpecificItems, context);
			}

			if (deniedSpecificItems != null)
			{
				AddObjectReferencesToResolving(deniedSpecificItems, context);
			}
		}

		#endregion IAfterDeserialization members

		#region private export

		private ADM_WEBUI_ACCESSCONTROLTYPE_ENUM accessControlType;
		private AdmObjectReference[] allowedSpecificItems;
		private AdmObjectReference[] deniedSpecificItems;

		private const string ns = "http://daldalio.com/adaxes"; // XML namespace
		private const string accessControlTypeAttrName = "accessControlType";
		private const string allowedElementName = "allowed";
		private const string deniedElementName = "denied";
		private const string addElementName = "add";
		#region private static import/export

		// writes an enumerable of AdmObjectReference objects to an XML element
		private static void WriteObjectReferences(XmlWriter writer, string elementName, IEnumerable<AdmObjectReference> objectReferences)
		{
			if (objectReferences == null)
			{
				objectReferences = new AdmObjectReference[0];
			}

			writer.WriteStartElement(elementName, ns);
			foreach (AdmObjectReference admObjectReference in objectReferences)
			{
				string refEl = admObjectReference.Serialize();
				writer.WriteElementString(addElementName, ns, refEl);
			}
			writer.WriteEndElement();
		}

		// reads an access control type from an XML attribute
		private static ADM_WEBUI_ACCESSCONTROLTYPE_ENUM ReadAccessControlType(XmlReader reader, string attrName)
		{
			// A missing attribute gives 0, which is cast to the enum unchecked.
			return (ADM_WEBUI_ACCESSCONTROLTYPE_ENUM)XmlSerializationHelper.ReadInt32Attribute(reader, attrName, ns, false).GetValueOrDefault();
		}

		// reads an array of in-tag add elements
		private static AdmObjectReference[] ReadObjectReferences(XmlReader reader)
		{
			// An empty element, such as <allowed/>, yields an empty array and leaves the reader on
			// that element.
			if (reader.IsEmptyElement)
			{
				return new AdmObjectReference[0];
			}

			string parentTagName = reader.LocalName;
			var result = new List<AdmObjectReference>();

			while (!reader.EOF)
			{
				if (reader.NodeType == XmlNodeType.EndElement && string.Equals(parentTagName, reader.LocalName, StringComparison.OrdinalIgnoreCase))
				{
					break;
				}

				if (reader.NodeType == XmlNodeType.Element && string.Equals(reader.LocalName, addElementName, StringComparison.OrdinalIgnoreCase))
				{
					// ReadElementString advances past the add element, so the loop does not call
					// Read again in this branch. Empty add values are skipped.
					var refEl = reader.ReadElementString();
					if (!string.IsNullOrEmpty(refEl))
					{
						var objectReference = new AdmObjectReference(refEl);
						result.Add(objectReference);
					}
				}
				else
				{
					reader.Read();
				}
			}

			return result.ToArray();
		}

		// converts an IEnumerator of IAdmObjectReference to values of AdmObjectReference,
		// discards all non-AdmObjectReference values, skips Nulls
		private static AdmObjectReference[] ConvertToAdmObjectReferences(IAdmObjectReference[] value)
		{
			if (value == null)
			{
				return null;
			}

			// An empty input is returned as an empty array, not null, so it is still written as an
			// empty element.
			if (value.Length == 0)
			{
				return new AdmObjectReference[0];
			}

			var result = new List<AdmObjectReference>(value.Length);
			foreach (IAdmObjectReference unknownReference in value)
			{
				// convert the reference and skip nulls silently
				if (unknownReference != null)
				{
					result.Add(AdmObjectReference.ToAdmObjectReference(unknownReference));
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// The default implementation queues the references unchanged. The users variant first
		/// turns names and SID strings into SID references.
		/// </summary>
		internal virtual void AddObjectReferencesToResolving(AdmObjectReference[] objRefs, IAfterDeserializationContext context)
		{
			context.AddAdmObjectReferencesToResolve(objRefs);
		}
		#endregion private static import/export

		#endregion private export
	}
}
