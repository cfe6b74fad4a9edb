/*
 * Keeps one language's overrides of web-interface resource strings, with a visibility flag, and
 * reads and writes them as XML by hand: a lang attribute, an isVisible attribute and one item
 * child per override. TranslationItem extends the key/value item with an optional comment
 * attribute. ToDto turns translations into DTOs. FromDto merges a batch of DTO overrides into the
 * current translations, matching languages without regard to case, and calls AddOverrides to merge
 * items by key with case-sensitive matching. Null Items mark a language for removal, and an item
 * with neither value nor comment is dropped.
 */
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Schema;
using System.Xml.Serialization;
using AdaxesModels = Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
	[XmlRoot("translation", Namespace = "http://daldalio.com/adaxes")]
	[ProgId("Adaxes.AdmWebUITranslation")]
	public class Translation : IXmlSerializable
	{
		// elements and attributes names
		private const string attrNameLanguage = "lang";
		private const string elemNameResourceItem = "item";
		private const string attrNameIsVisible = "isVisible";

		// fields

		private string language;
		private TranslationItem[] resourceItems;

		/// <summary>
		/// Mutable scalar. Use <see cref="IsVisible"/> for the effective value ("true" when unset).
		/// </summary>
		private bool? isVisible;

		// properties

		/// <summary>
		/// Gets or sets a language id.
		/// </summary>
		public string Language
		{
			get { return language; }
			set { language = value; }
		}

		/// <summary>
		/// Gets or sets an array of resource items.
		/// </summary>
		public TranslationItem[] ResourceItems
		{
			get { return resourceItems; }
			set { resourceItems = value; }
		}

		/// <summary>
		/// Effective visibility: when unset, visible ("true").
		/// </summary>
		public bool IsVisible
		{
			get
			{
				// Missing attribute means visible.
				if (!isVisible.HasValue)
				{
					// Reading the default also stores it, so after any read WriteXml emits True
					// instead of an empty attribute.
					bool v = true;
					isVisible = v;
					return v;
				}

				return isVisible.Value;
			}
			set { isVisible = value; }
		}

		public AdaxesModels.WebApp.WebInterfaceConfiguration.TopLevelElements.TranslationOverridesDto ToDto()
		{
			// A null or empty item array yields an empty DTO item array, not null.
			int n = ResourceItems.IsNullOrEmpty() ? 0 : ResourceItems.Length;
			var items = new AdaxesModels.Utils.ResourceItemDto[n];
			for (int i = 0; i < n; i++)
			{
				var item = ResourceItems[i];
				items[i] = new AdaxesModels.Utils.ResourceItemDto(item.Key, item.Value, item.Comment, null);
			}

			return new AdaxesModels.WebApp.WebInterfaceConfiguration.TopLevelElements.TranslationOverridesDto
			{
				Language = Language,
				Items = items,
				Visible = IsVisible
			};
		}

		/// <summary>
		/// Index order is kept: a null translation gives a null DTO at the same position, and a
		/// null or empty input gives an empty array.
		/// </summary>
		public static AdaxesModels.WebApp.WebInterfaceConfiguration.TopLevelElements.TranslationOverridesDto[] ToDto(Translation[] translations)
		{
			int length = translations.IsNullOrEmpty() ? 0 : translations.Length;
			var dtos = new AdaxesModels.WebApp.WebInterfaceConfiguration.TopLevelElements.TranslationOverridesDto[length];
			for (int i = 0; i < length; i++)
				dtos[i] = translations[i]?.ToDto();

			return dtos;
		}

		public static Translation[] FromDto(AdaxesModels.WebApp.WebInterfaceConfiguration.TopLevelElements.TranslationOverridesDto[] dtoOverrides, Translation[] currentTranslations)
		{
			// Existing translations are entered first; if two have languages differing only in
			// case, the later one wins.
			var dictTranslation = new Dictionary<string, Translation>(StringComparer.OrdinalIgnoreCase);
			foreach (Translation translation in currentTranslations)
				dictTranslation[translation.Language] = translation;

			foreach (var overrides in dtoOverrides)
			{
				if (overrides == null || string.IsNullOrEmpty(overrides.Language))
					continue;

				if (overrides.Items == null)
				{
					// Missing Items means "remove this language completely" after a language deletion.
					dictTranslation.Remove(overrides.Language);
					continue;
				}

				if (!dictTranslation.TryGetValue(overrides.Language, out var translation))
				{
					// A language seen for the first time starts visible; the DTO's Visible flag,
					// if present, overrides this in AddOverrides.
					translation = new Translation { Language = overrides.Language, IsVisible = true };
					dictTranslation.Add(overrides.Language, translation);
				}

				AddOverrides(translation, overrides);
			}

			return dictTranslation.Values.ToArray();
		}

		private static void AddOverrides(Translation translation, AdaxesModels.WebApp.WebInterfaceConfiguration.TopLevelElements.TranslationOverridesDto overrides)
		{
			// Visibility is applied before the empty-list check, so an empty item list still
			// updates it.
			if (overrides.Visible.HasValue)
			{
				translation.IsVisible = overrides.Visible.Value;
			}

			if (overrides.Items != null && overrides.Items.Length == 0)
			{
				// An empty list changes only the visibility; the resource items stay as they are.
				return;
			}

			// Keys are matched case-sensitively.
			var dictItems = new Dictionary<string, TranslationItem>(StringComparer.Ordinal);
			// Entering items by key collapses duplicate keys in the stored array to the last one.
			if (translation.ResourceItems != null)
				foreach (TranslationItem item in translation.ResourceItems)
					dictItems[item.Key] = item;

			foreach (var overridesItem in overrides.Items ?? Array.Empty<AdaxesModels.Utils.ResourceItemDto>())
			{
				if (overridesItem == null || string.IsNullOrEmpty(overridesItem.Key))
					continue;

				// An item with neither value nor comment is restored to its default value.
				if (overridesItem.Value == null && overridesItem.Comment == null)
				{
					dictItems.Remove(overridesItem.Key);
					continue;
				}

				// Example: a stored Title with value A and comment x, overridden by Title with
				// value B and no comment, ends with value B and comment null; both fields are
				// replaced, not merged.
				if (!dictItems.TryGetValue(overridesItem.Key, out TranslationItem item))
				{
					item = new TranslationItem { Key = overridesItem.Key };
					dictItems.Add(overridesItem.Key, item);
				}

				item.Value = overridesItem.Value;
				item.Comment = overridesItem.Comment;
			}

			// Keys removed above are absent from the rebuilt array.
			translation.ResourceItems = dictItems.Values.ToArray();
		}

		#region IXmlSerializable

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Generates an object from XML format.
		/// </summary>
		/// <param name="reader"></param>
		public void ReadXml(System.Xml.XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			if (reader.NodeType != System.Xml.XmlNodeType.Element)
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");

			// attributes

			language = XmlSerializationHelper.ReadStringAttribute(reader, attrNameLanguage, null, false);

			var valueVisible = XmlSerializationHelper.ReadStringAttribute(reader, attrNameIsVisible, null, false);
			// A missing, empty or unparsable isVisible keeps the field as it was, which on a fresh
			// object means visible; bool.TryParse accepts both True and true.
			if (!string.IsNullOrEmpty(valueVisible) && bool.TryParse(valueVisible, out var flagVisible))
			{
				isVisible = flagVisible;
			}

			// A self-closing element is consumed and the method returns before resourceItems is
			// reset, so items already on the object are kept.
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}

			// The start tag's name identifies the matching end tag that stops the loop.
			string nameStartTag = reader.Name;
			reader.Read();

			resourceItems = null;
			List<TranslationItem> resourceItemsList = new List<TranslationItem>();

			while (!reader.EOF)
			{
				// Skips whitespace, comments and processing instructions so the checks below see
				// the next content node.
				reader.MoveToContent();

				// Only item elements in the same namespace as the root become items; any other
				// node is stepped over by a single Read.
				if (reader.NodeType == System.Xml.XmlNodeType.Element &&
					reader.LocalName == elemNameResourceItem &&
					reader.NamespaceURI == "http://daldalio.com/adaxes")
				{
					TranslationItem resourceItem = new TranslationItem();
					resourceItem.ReadXml(reader);
					resourceItemsList.Add(resourceItem);
				}
				else if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.Name == nameStartTag)
				{
					reader.Read();
					break;
				}
				else
				{
					reader.Read();
				}
			}

			resourceItems = resourceItemsList.ToArray();
		}

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			// attributes

			if (language != null)
			{
				writer.WriteAttributeString(attrNameLanguage, language);
			}

			// A set flag is written as True or False, which ReadXml parses back; an unset one
			// writes an empty value, which ReadXml ignores, leaving the flag unset.
			writer.WriteAttributeString(attrNameIsVisible, isVisible.ToString());

			// elements

			if (resourceItems != null)
			{
				foreach (TranslationItem resourceItem in resourceItems)
				{
					if (resourceItem != null)
					{
						// Each non-null item gets its own item element, and the item writes its
						// attributes and content inside it.
						writer.WriteStartElement(elemNameResourceItem, "http://daldalio.com/adaxes");
						((IXmlSerializable)resourceItem).WriteXml(writer);
						writer.WriteEndElement();
					}
				}
			}
		}

		#endregion
	}

	public class TranslationItem : KeyStringItem
	{
		private const string commentAttrName = "comment";
		private string comment;

		public string Comment
		{
			get { return comment; }
			set { comment = value; }
		}

		#region IXmlSerializable

		public override void ReadXml(System.Xml.XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			comment = XmlSerializationHelper.ReadStringAttribute(reader, commentAttrName, null, false);

			base.ReadXml(reader);
		}

		public override void WriteXml(System.Xml.XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			// Attributes must be written before any content of an element, so the comment goes out
			// ahead of what the base writes.
			if (comment != null)
			{
				writer.WriteAttributeString(commentAttrName, comment);
			}

			base.WriteXml(writer);
		}

		#endregion
	}
}
