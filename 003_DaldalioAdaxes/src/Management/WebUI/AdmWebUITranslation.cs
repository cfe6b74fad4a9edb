/*
 * Holds one web UI translation, made of a language, a visibility flag and an item array, and
 * serializes it by hand through IXmlSerializable. ReadXml reads both attributes from the current
 * element, then walks its children, handing each item element to AdmWebUITranslationItem.ReadXml;
 * WriteXml emits the same attributes and one item element per non-null item.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Management.WebUI
{
	[GuidAttribute("4557EE53-1A0F-4B2B-9C12-E767AA0CB57B")]
	[ComVisibleAttribute(true)]
	[ProgId("Adaxes.AdmWebUITranslation")]
	[XmlRoot("translation", Namespace = Constants.NamespaceUri)]
	[Serializable]
	public class AdmWebUITranslation : IAdmWebUITranslation2, IXmlSerializable
	{
		private string language;
		private IAdmWebUITranslationItem[] resourceItems;
		/// <summary>
		/// Nullable so that an absent or unparsable attribute can be told apart; IsVisible reports
		/// null as true.
		/// </summary>
		private bool? isVisible;
		private const string attrNameLanguage = "lang";

		public string Language
		{
			get { return language; }
			set { language = value; }
		}

		private const string elemNameResourceItem = "item";

		public IAdmWebUITranslationItem[] ResourceItems
		{
			get { return resourceItems; }
			set { resourceItems = value; }
		}

		private const string attrNameIsVisible = "isVisible";

		public bool IsVisible
		{
			get { return isVisible ?? true; }
			set { isVisible = value; }
		}

		public void PingIAdmWebUITranslation2() { }

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (reader.NodeType != XmlNodeType.Element)
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			language = XmlSerializationHelper.ReadStringAttribute(reader, attrNameLanguage, null, false);

			string attrIsVisible = XmlSerializationHelper.ReadStringAttribute(reader, attrNameIsVisible, null, false);
			bool boolResult;
			// A missing, empty or unparsable attribute leaves isVisible unchanged, so on a fresh
			// object it stays null and IsVisible returns true.
			if (!string.IsNullOrEmpty(attrIsVisible) && bool.TryParse(attrIsVisible, out boolResult))
				isVisible = boolResult;

			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}
			string container = reader.Name;
			reader.Read();  // right after opening tag -- a start of subtree.
			resourceItems = null;

			List<IAdmWebUITranslationItem> helper = new List<IAdmWebUITranslationItem>();
			while (!reader.EOF)
			{
				reader.MoveToContent();
				if (reader.NodeType == XmlNodeType.Element && reader.LocalName == elemNameResourceItem &&
					reader.NamespaceURI == Constants.NamespaceUri)
				{
					AdmWebUITranslationItem obj = new AdmWebUITranslationItem();
					// The item's ReadXml must move the reader past its element, because the
					// continue goes straight back to MoveToContent without another Read.
					obj.ReadXml(reader);
					helper.Add(obj);
					continue;
				}
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name == container)  // end of subtree
				{
					reader.Read();
					break;
				}
				// Text and elements with other names or namespaces are stepped over one node at a
				// time, so the children of a foreign element are visited by this same loop.
				reader.Read(); // useless XML fragment - ignore.
			}
			resourceItems = helper.ToArray();
		}

		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");
			if (language != null)
				writer.WriteAttributeString(attrNameLanguage, language);

			// Nullable ToString gives an empty string for null, so an unset flag is written as
			// isVisible="", which ReadXml skips, and IsVisible reads back true; false is written
			// as "False", which bool.TryParse accepts.
			writer.WriteAttributeString(attrNameIsVisible, isVisible.ToString());

			if (resourceItems != null)
				foreach (IAdmWebUITranslationItem item in resourceItems)
				{
					if (item != null)
					{
						writer.WriteStartElement(elemNameResourceItem, Constants.NamespaceUri);
						((IXmlSerializable)item).WriteXml(writer);
						writer.WriteEndElement();
					}
				}
		}
	}
}
