/*
 * Stores a user's web UI preferences and serializes them by hand through IXmlSerializable in the
 * Adaxes namespace. The preferences are culture name, start page, page size, color theme, visible
 * grid columns per view, and a basket. WriteXml emits a version attribute and an xsi:type, then
 * each scalar element only when it is set, then the gridColumns elements, and always a basket
 * element. ReadXml consumes each optional element only when it is the current node, so elements
 * must come in the order WriteXml produces. The XML schema comes from the static GetSchema named
 * in XmlSchemaProvider.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;
using ResourceStrings = Daldalio.Adaxes.Web.Resources.Strings;
using System.Globalization;
using Daldalio.Adaxes.Web.Configuration;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Profile
{
    [XmlRoot("uiSettings", Namespace = Namespaces.Adaxes)]
    [XmlSchemaProvider("GetSchema")]
    public class UserUISettings : IXmlSerializable
    {
        private string cultureName;
        private string startPage;
        private int pageSize;
        private string colorTheme;
        /// <summary>
        /// Created lazily by the Basket property, so it can be null until that property is first
        /// read.
        /// </summary>
        private Basket.Basket basket;

        private const string xsdTypeUISettings = "UISettings";
        private const string elementCultureName = "cultureName";
        private const string elementStartPage = "startPage";
        private const string elementPageSize = "pageSize";
        private const string elementColorTheme = "colorTheme";
        private const string elementGridColumns = "gridColumns";
        private const string elementColumnName = "columnName";
        private const string elementBasket = "basket";
        private const string attributeVersion = "version";
        private const string attributeViewName = "viewName";
        /// <summary>
        /// Written as the version attribute; ReadXml does not read it.
        /// </summary>
        private const int version = 1;

        /// <summary>
        /// Maps a view name to its visible column names; entries come from viewName attributes on
        /// read and from SetGridVisibleColumns.
        /// </summary>
        private Dictionary<string, List<string>> gridVisibleColumns = new Dictionary<string, List<string>>();

        #region IXmlSerializable members

        /// <summary>
        /// Instance method required by IXmlSerializable; the serializer takes the schema from the
        /// static GetSchema named in XmlSchemaProvider instead.
        /// </summary>
        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // The reader must sit on the uiSettings start element; Read then steps into its
            // content.
            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException(ResourceStrings.ErrorCurrentNodeMustBeElement, "reader");
            }

            reader.Read();
            // MoveToContent skips whitespace and comments, so each check below sees the next
            // element node.
            reader.MoveToContent();

            // An absent optional element leaves its field at its current value, because fields are
            // not reset before reading.
            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementCultureName
                && reader.NamespaceURI == Namespaces.Adaxes)
            {
                cultureName = reader.ReadElementString();
                reader.MoveToContent();
            }

            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementStartPage
                && reader.NamespaceURI == Namespaces.Adaxes)
            {
                startPage = reader.ReadElementString();
                reader.MoveToContent();
            }

            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementPageSize
                && reader.NamespaceURI == Namespaces.Adaxes)
            {
                string pageSizeStr = reader.ReadElementString();
                // Parsed with invariant culture to match WriteXml; a non-numeric value throws,
                // with no fallback to a default.
                pageSize = int.Parse(pageSizeStr, CultureInfo.InvariantCulture);
                reader.MoveToContent();
            }

            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementColorTheme
                && reader.NamespaceURI == Namespaces.Adaxes)
            {
                colorTheme = reader.ReadElementString();
                reader.MoveToContent();
            }

            // Grid columns come next, and then Basket.ReadXml is handed the reader at the basket
            // element.
            ReadGridVisibleColumnsXml(reader);

            Basket.ReadXml(reader);

            // Advances past the node left current after the basket, so the caller's reader
            // continues beyond this element.
            reader.Read();
        }

        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Both attributes must be written before any child element, since an XmlWriter cannot
            // add attributes after content.
            XmlSerializationHelper.WriteIntAttribute(writer, attributeVersion, null, version);
            XmlSerializationHelper.WriteXsiTypeAttribute(writer, new XmlQualifiedName(xsdTypeUISettings, Namespaces.Adaxes));

            if (!string.IsNullOrEmpty(cultureName))
            {
                writer.WriteElementString(elementCultureName, Namespaces.Adaxes, cultureName);
            }
            if (!string.IsNullOrEmpty(startPage))
            {
                writer.WriteElementString(elementStartPage, Namespaces.Adaxes, startPage);
            }
            // A page size of zero counts as unset and is omitted, so it round-trips as zero.
            if (pageSize != 0)
            {
                writer.WriteElementString(elementPageSize, Namespaces.Adaxes, pageSize.ToString(CultureInfo.InvariantCulture));
            }
            if (!string.IsNullOrEmpty(colorTheme))
            {
                writer.WriteElementString(elementColorTheme, Namespaces.Adaxes, colorTheme);
            }

            WriteGridVisibleColumnsXml(writer);

            // The basket element is always written, even for an empty basket, because the Basket
            // getter creates one if needed.
            writer.WriteStartElement(elementBasket, Namespaces.Adaxes);

            Basket.WriteXml(writer);

            writer.WriteEndElement(); // elementBasket
        }

        #endregion

        #region private

        /// <summary>
        /// Reads consecutive gridColumns elements into new lists. Dictionary.Add throws
        /// ArgumentException for a view name that repeats in the XML or is already present.
        /// </summary>
        private void ReadGridVisibleColumnsXml(XmlReader reader)
        {
            while (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementGridColumns
                && reader.NamespaceURI == Namespaces.Adaxes)
            {
                string viewName = XmlSerializationHelper.ReadStringAttribute(reader, attributeViewName, null, true);

                List<string> columns = new List<string>();
                gridVisibleColumns.Add(viewName, columns);

                // IsEmptyElement must be captured before ReadStartElement moves off the element;
                // an empty gridColumns element has no end tag, so the loop continues with an empty
                // list.
                bool isEmptyNode = reader.IsEmptyElement;
                reader.ReadStartElement(elementGridColumns, Namespaces.Adaxes);
                reader.MoveToContent();

                if (isEmptyNode)
                {
                    continue;
                }

                while (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementColumnName
                    && reader.NamespaceURI == Namespaces.Adaxes)
                {
                    columns.Add(reader.ReadElementString());
                    reader.MoveToContent();
                }

                // Consumes the gridColumns end tag after its columnName children.
                reader.ReadEndElement();
                reader.MoveToContent();
            }
        }

        private void WriteGridVisibleColumnsXml(XmlWriter writer)
        {
            // Dictionary enumeration order sets the order of gridColumns elements;
            // ReadGridVisibleColumnsXml does not depend on that order.
            foreach (var item in gridVisibleColumns)
            {
                writer.WriteStartElement(elementGridColumns, Namespaces.Adaxes);
                // The viewName attribute has no namespace, matching the null namespace used when
                // reading it.
                writer.WriteAttributeString(attributeViewName, null, item.Key);

                foreach (string col in item.Value)
                {
                    writer.WriteElementString(elementColumnName, Namespaces.Adaxes, col);
                }
                writer.WriteEndElement();
            }
        }

        #endregion

        /// <summary>
        /// Adds the shared web schema to the set and returns the UISettings type name that WriteXml
        /// also writes as xsi:type.
        /// </summary>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationInfo.AdaxesWebSchema);
            return new XmlQualifiedName(xsdTypeUISettings, Namespaces.Adaxes);
        }

        public string CultureName
        {
            get { return cultureName; }
            set { cultureName = value; }
        }
        /// <summary>
        /// Returns null when CultureName is empty or is rejected by the CultureInfo constructor;
        /// the ArgumentException is swallowed.
        /// </summary>
        public CultureInfo CultureInfo
        {
            get
            {
                if (!string.IsNullOrEmpty(CultureName))
                {
                    try
                    {
                        return new CultureInfo(CultureName);
                    }
                    catch (ArgumentException)
                    {
                    }
                }

                return null;
            }
        }
        public string StartPage
        {
            get { return startPage; }
            set { startPage = value; }
        }
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                // Negative sizes are rejected; zero is allowed and means unset to WriteXml.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                pageSize = value;
            }
        }
        public string ColorTheme
        {
            get { return colorTheme; }
            set { colorTheme = value; }
        }
        /// <summary>
        /// Lazily created, so serialization always has a basket to read into or write; only the
        /// assembly can replace it.
        /// </summary>
        public Basket.Basket Basket
        {
            get
            {
                if (basket == null)
                {
                    basket = new Basket();
                }
                return basket;
            }
            internal set
            {
                basket = value;
            }
        }

        /// <summary>
        /// Returns a read-only wrapper over the stored list. After SetGridVisibleColumns replaces
        /// that list, an earlier wrapper still shows the old columns.
        /// </summary>
        public bool TryGetGridVisibleColumns(string viewName, out ICollection<string> result)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(viewName, attributeViewName);

            List<string> cols;
            if (!gridVisibleColumns.TryGetValue(viewName, out cols))
            {
                result = null;
                return false;
            }

            result = cols.AsReadOnly();
            return true;
        }

        public void SetGridVisibleColumns(string viewName, ICollection<string> value)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(viewName, attributeViewName);

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // The input is copied, so later changes to the caller's collection do not affect these
            // settings; an existing entry for the view is replaced, unlike in
            // ReadGridVisibleColumnsXml, which throws.
            var cols = new List<string>(value);
            gridVisibleColumns[viewName] = cols;
        }
    }
}
