/*
 * Base of every DSML filter node, and the place where a nested filter tree is turned into XML and
 * rebuilt from it. XmlSerializer sees each node's children only through the ChildNodes array:
 * reading it calls SerializeToXmlElements, which subclasses override to turn each child into an
 * XmlElement with ToXmlElement, and setting it calls DeserializeFromXmlElements, which subclasses
 * override to rebuild children with CreateFilterItem. Because CreateFilterItem runs XmlSerializer
 * again on each child, which sets that child's ChildNodes in turn, a whole tree is parsed
 * recursively. The element-name table is built once, lazily, under a lock.
 */
using System.Xml;
using System.Xml.Serialization;

using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.Contracts;
	using System.Globalization;

	public abstract class FilterItem
	{
		private static readonly object elementName2TypeMapSyncRoot = new object();
		private static Dictionary<string, Type> elementName2TypeMap;

		#region ChildNodes
		/// <summary>
		/// The property is computed on each read, so the array returned is new each time and
		/// editing it doesn't change the item.
		/// </summary>
		[XmlAnyElement]
		public XmlElement[] ChildNodes
		{
			get { return this.SerializeToXmlElements(); }
			set { this.DeserializeFromXmlElements(value); }
		}
		#endregion

		#region ElementName2TypeMap
		private static Dictionary<string, Type> ElementName2TypeMap
		{
			get
			{
				// Double-checked locking, as in DsmlOceObjectTypeResolver: the unlocked read
				// avoids the lock once the table exists, and the inner check keeps it from being
				// built twice.
				if (elementName2TypeMap == null)
				{
					lock(elementName2TypeMapSyncRoot)
					{
						if (elementName2TypeMap == null)
							elementName2TypeMap = CreateElementName2TypeMap();
					}
				}

				return elementName2TypeMap;
			}
		}
		#endregion

		public static FilterItem CreateFilterItem(XmlElement xmlElement)
		{
			if (xmlElement == null)
				throw new ArgumentNullException("xmlElement");

			// An exact, case-sensitive namespace match is required here, and any other namespace
			// throws rather than returning null.
			if (!StringComparer.Ordinal.Equals(xmlElement.NamespaceURI, DsmlOceObjectTypeResolver.DsmlCoreNamespaceUri))
				throw new DsmlProfileException(String.Format(CultureInfo.CurrentCulture,
					Resources.Strings.ErrorUnknownElementTemplate, xmlElement.LocalName, xmlElement.NamespaceURI));

			Type filterType;
			// Only the ten names in the table are accepted; the root "filter" element isn't among
			// them, so a nested "filter" element throws.
			if (!ElementName2TypeMap.TryGetValue(xmlElement.LocalName, out filterType))
				throw new DsmlProfileException(String.Format(CultureInfo.CurrentCulture,
					Resources.Strings.ErrorUnknownElementTemplate, xmlElement.LocalName, xmlElement.NamespaceURI));

			// A new serializer is built for the concrete type on every call, including each child
			// of a nested tree.
			XmlSerializer serializer = new XmlSerializer(filterType);
			using (XmlNodeReader reader = new XmlNodeReader(xmlElement))
				return (FilterItem)serializer.Deserialize(reader);
		}

		public XmlElement ToXmlElement()
		{
			XmlDocument xmlDocument = new XmlDocument();
			// Everything the writer writes becomes children of the empty XmlDocument, so the
			// serialized item ends up as its root element.
			XmlWriter writer = xmlDocument.CreateNavigator().AppendChild();

			XmlSerializationHelper.SerializeObject(this, writer);

			writer.Flush();
			// The appended content is completed when the writer is closed, which has to happen
			// before DocumentElement is read.
			writer.Close();

			return xmlDocument.DocumentElement;
		}

		/// <summary>
		/// Leaf items have no child filters, so by default incoming child elements are ignored.
		/// </summary>
		protected virtual void DeserializeFromXmlElements(XmlElement[] xmlElements)
		{
		}

		/// <summary>
		/// Returns an empty array rather than null, so leaf items write no child elements.
		/// </summary>
		protected virtual XmlElement[] SerializeToXmlElements()
		{
			return new XmlElement[0];
		}

		private static Dictionary<string, Type> CreateElementName2TypeMap()
		{
			return
				new Dictionary<string, Type>(StringComparer.Ordinal)
				{
					{ AndFilterItem.ElementName, typeof(AndFilterItem) },
					{ ApproxMatchFilterItem.ElementName, typeof(ApproxMatchFilterItem) },
					{ EqualityMatchFilterItem.ElementName, typeof(EqualityMatchFilterItem) },
					{ ExtensibleMatchFilterItem.ElementName, typeof(ExtensibleMatchFilterItem) },
					{ GreaterOrEqualFilterItem.ElementName, typeof(GreaterOrEqualFilterItem) },
					{ LessOrEqualFilterItem.ElementName, typeof(LessOrEqualFilterItem) },
					{ NotFilterItem.ElementName, typeof(NotFilterItem) },
					{ OrFilterItem.ElementName, typeof(OrFilterItem) },
					{ PresentFilterItem.ElementName, typeof(PresentFilterItem) },
					{ SubstringFilterItem.ElementName, typeof(SubstringFilterItem) }
				};
		}
	}
}
