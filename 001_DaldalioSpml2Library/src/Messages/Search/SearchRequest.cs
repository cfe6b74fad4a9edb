/*
 * Carries a search: the query, which data to return, the capability names whose data to include
 * and an optional cap on the number of selected objects. The cap is hidden from XmlSerializer with
 * XmlIgnore. It is written and read instead as a maxSelect attribute through the extra-attribute
 * hooks of Request, so it is emitted only when set. Equals and GetHashCode extend the base request
 * comparison with all four values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Search
{
    [XmlRootAttribute(ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:search")]
    public class SearchRequest : Request
    {
        public const string ElementName = "searchRequest";
        /// <summary>
        /// Attribute name shared by the writing and the reading hook; both must use it for a value
        /// to survive a round trip.
        /// </summary>
        private const string maxSelectAttribute = "maxSelect";

        private SearchQuery query;
        private Collection<String> includeDataForCapability;
        private ReturnData returnData;
        /// <summary>
        /// Null means no cap was given, and no maxSelect attribute is written.
        /// </summary>
        private int? maxSelect;

        /// <summary>
        /// Sets ReturnData.Everything to match the DefaultValue below, so a document without a
        /// returnData attribute reads back as Everything.
        /// </summary>
        public SearchRequest()
        {
            returnData = ReturnData.Everything;
        }

        public SearchRequest(SearchQuery query)
            : this(query, ReturnData.Everything)
        {
        }

        public SearchRequest(SearchQuery query, ReturnData returnData)
            : this(query, returnData, null, null, null, ExecutionMode.None)
        {
        }

        /// <summary>
        /// The capability list is copied into a new Collection, so later edits to the caller's list
        /// don't affect the request; a null list leaves the collection to be created on first read.
        /// </summary>
        public SearchRequest(SearchQuery query, ReturnData returnData, IList<String> includeDataForCapability, int? maxSelect,
            string requestId, ExecutionMode executionMode)
            : base(requestId, executionMode)
        {
            this.query = query;
            this.returnData = returnData;

            if (includeDataForCapability != null)
            {
                this.includeDataForCapability = new Collection<string>();
                foreach (string capability in includeDataForCapability)
                {
                    this.includeDataForCapability.Add(capability);
                }
            }

            this.maxSelect = maxSelect;
        }

        [XmlElement(ElementName = "query")]
        public SearchQuery Query
        {
            get { return query; }
            set { query = value; }
        }

        [XmlElement(ElementName = "includeDataForCapability")]
        public Collection<String> IncludeDataForCapability
        {
            get
            {
                if (includeDataForCapability == null)
                {
                    includeDataForCapability = new Collection<String>();
                }
                return includeDataForCapability;
            }
            set { includeDataForCapability = value; }
        }

        /// <summary>
        /// XmlSerializer leaves out returnData when it equals Everything.
        /// </summary>
        [XmlAttribute("returnData")]
        [DefaultValue(ReturnData.Everything)]
        public ReturnData ReturnData
        {
            get { return returnData; }
            set { returnData = value; }
        }

        [XmlIgnore]
        public int? MaxSelect
        {
            get { return maxSelect; }
            set { maxSelect = value; }
        }

        protected override void AddExtraAttributesForSerializing(IList<XmlAttribute> extraAttributes,
            XmlDocument xmlDocument)
        {
            if (extraAttributes == null)
            {
                throw new ArgumentNullException("extraAttributes");
            }
            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }
            // The base attributes are collected first, and maxSelect is appended after them.
            base.AddExtraAttributesForSerializing(extraAttributes, xmlDocument);
            if (maxSelect != null)
            {
                XmlAttribute maxSelectAttr = xmlDocument.CreateAttribute(maxSelectAttribute);
                // Formatted with the invariant culture so the text doesn't depend on the current
                // culture; for example 250 becomes "250".
                maxSelectAttr.Value = maxSelect.Value.ToString(CultureInfo.InvariantCulture);
                extraAttributes.Add(maxSelectAttr);
            }
        }

        protected override void DeserializeExtraAttribute(XmlAttribute xmlAttribute)
        {
            if (xmlAttribute == null)
            {
                throw new ArgumentNullException("xmlAttribute");
            }
            // Names are matched ordinally, so only the exact name maxSelect is taken here; any
            // other attribute goes to the base hook.
            if (System.StringComparer.Ordinal.Equals(xmlAttribute.Name, maxSelectAttribute))
            {
                // Parses with the invariant culture, so "25" gives 25; text that is not a valid
                // Int32 makes Convert.ToInt32 throw FormatException or OverflowException.
                maxSelect = Convert.ToInt32(xmlAttribute.Value, CultureInfo.InvariantCulture);
            }
            else
            {
                base.DeserializeExtraAttribute(xmlAttribute);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            if (obj == null)
            {
                return false;
            }

            SearchRequest cast = obj as SearchRequest;
            if (cast == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            CollectionEqualityComparer<String> cec = new CollectionEqualityComparer<String>();
            // Reading IncludeDataForCapability creates an empty collection when it is unset, so a
            // request with no capabilities equals one with an explicitly empty list.
            if (!cec.AreEquivalent(IncludeDataForCapability, cast.IncludeDataForCapability))
            {
                return false;
            }

            // MaxSelect uses nullable comparison: two unset values are equal, while an unset and a
            // set value are not.
            return object.Equals(Query, cast.Query) &&
                ReturnData == cast.ReturnData &&
                MaxSelect == cast.MaxSelect;
        }

        public override int GetHashCode()
        {
            CollectionEqualityComparer<String> cec = new CollectionEqualityComparer<String>();

            // An unset MaxSelect hashes to 0, and the capability list goes through the same
            // comparer used in Equals.
            return unchecked(base.GetHashCode() ^
                (Query == null ? 0 : Query.GetHashCode()) ^
                (IncludeDataForCapability == null ? 0 : cec.GetHashCode(IncludeDataForCapability)) ^
                ReturnData.GetHashCode() ^
                MaxSelect.GetHashCode() ^
                1857748757);
        }
    }
}
