using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Messages.Search;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Updates
{
    /// <summary>
    /// UpdatesRequest class.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(
        ElementName = UpdatesRequest.ElementName,
        Namespace = "urn:oasis:names:tc:SPML:2:0:updates")]
    public class UpdatesRequest
        : Request
    {
        #region Public constants
        /// <summary>
        /// Name of the XML element.
        /// </summary>
        public const string ElementName = "updatesRequest";

        #endregion

        #region Internal constants

        /// <summary>
        /// These names need to match between serializing and reading back, or the values will be
        /// lost on a round trip.
        /// </summary>
        private const string updatedSinceAttribute = "updatedSince";
        private const string maxSelectAttribute = "maxSelect";
        #endregion

        #region Internal members

        private SearchQuery query;
        private Collection<string> updatedByCapabilities;
        /// <summary>
        /// Null means "no start date" and leaves the attribute out of the XML.
        /// </summary>
        private DateTime? updatedSince = null;
        private string token;
        /// <summary>
        /// Null means no limit is sent; zero or negative values are written as given.
        /// </summary>
        private int? maxSelect = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatesRequest"/> class.
        /// </summary>
        public UpdatesRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatesRequest"/> class.
        /// </summary>
        /// <param name="query">Query that specifies the data entities for which the
        /// client wants updates in a specified period.</param>
        public UpdatesRequest(
            SearchQuery query)
            : this(query, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatesRequest"/> class.
        /// </summary>
        /// <param name="query">Query that specifies the data entities for which the
        /// client wants updates in a specified period.</param>
        /// <param name="updatedSince">Optional starting date and time for the updates to be found.</param>
        public UpdatesRequest(
            SearchQuery query,
            Nullable<DateTime> updatedSince)
            : this(query, updatedSince, null, ExecutionMode.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatesRequest"/> class.
        /// </summary>
        /// <param name="query">Query that specifies the data entities for which the
        /// client wants updates in a specified period.</param>
        /// <param name="updatedSince">Optional starting date and time for the updates to be found.</param>
        /// <param name="requestId">Unique identifier of the request.</param>
        /// <param name="executionMode">Execution mode for the current request.</param>
        public UpdatesRequest(
            SearchQuery query,
            Nullable<DateTime> updatedSince,
            string requestId,
            ExecutionMode executionMode)
            : base(requestId, executionMode)
        {
            // The query is not checked; null is allowed and compares equal to another null query.
            this.query = query;
            this.updatedSince = updatedSince;
        }
        #endregion

        #region Object overridden methods

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// True if current object is equal to the specified object; otherwise, false.
        /// </returns>
        /// <seealso cref="object.Equals(object)"/>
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

            var target = obj as UpdatesRequest;

            if (target == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            // Capabilities are compared as collections, so the getter creates an empty list and
            // null equals empty.
            var capabilitiesEqualityComparer = new CollectionEqualityComparer<string>();

            if (!capabilitiesEqualityComparer.AreEquivalent(UpdatedByCapabilities, target.UpdatedByCapabilities))
            {
                return false;
            }

            return
                object.Equals(Query, target.Query)
                && UpdatedSince == target.UpdatedSince
                && StringComparer.Ordinal.Equals(Token, target.Token)
                && MaxSelect == target.MaxSelect;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code for the current object.</returns>
        /// <seealso cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // The same collection comparer as Equals is needed so equal requests give equal
            // hashes.
            var capabilitiesEqualityComparer = new CollectionEqualityComparer<string>();

            return base.GetHashCode()
                   ^ (Query == null ? 0 : Query.GetHashCode())
                   ^ (UpdatedByCapabilities == null ? 0 : capabilitiesEqualityComparer.GetHashCode(UpdatedByCapabilities))
                   ^ (Token == null ? 0 : StringComparer.Ordinal.GetHashCode(Token))
                   ^ UpdatedSince.GetHashCode()
                   ^ MaxSelect.GetHashCode()
                   ^ -1212052017;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the query that specifies the data entities for which the client wants updates in a specified period.
        /// </summary>
        /// <value>The query that specifies the data entities for which the client wants updates in a specified period.</value>
        [XmlElement(ElementName = "query", Namespace = "urn:oasis:names:tc:SPML:2:0:search")]
        public SearchQuery Query
        {
            get { return query; }
            set { query = value; }
        }

        /// <summary>
        /// Gets or sets the optional list of the capabilities, updates for
        /// which should be returned. The client may use this to request that
        /// updates that were caused by a subset of the capabilities be returned.
        /// If this element is empty, the search returns all the updates in the
        /// requested period. The values of this element are the namespace-qualified
        /// names of the capabilities.
        /// </summary>
        /// <value>The optional list of the capabilities, updates for which
        /// should be returned.</value>
        [XmlElement(ElementName = "UpdatedByCapabilities")]
        public Collection<string> UpdatedByCapabilities
        {
            get
            {
                // Created lazily so callers and XmlSerializer can add to it without a null check;
                // reading it makes the field non-null.
                if (updatedByCapabilities == null)
                {
                    updatedByCapabilities = new Collection<string>();
                }

                return updatedByCapabilities;
            }
            set { updatedByCapabilities = value; }
        }

        /// <summary>
        /// Gets or sets optional starting date and time for the updates to be found.
        /// </summary>
        /// <value>Optional starting date and time for the updates to be found.</value>
        [XmlIgnore]
        public Nullable<DateTime> UpdatedSince
        {
            // Ignored by XmlSerializer; written and read as the updatedSince attribute by the
            // overrides below.
            get { return updatedSince; }
            set { updatedSince = value; }
        }

        /// <summary>
        /// Gets or sets token identifying a specific change log.
        /// </summary>
        /// <value>The token identifying a specific change log if the token
        /// for a previous updates response was used; token identifying a
        /// specific change log for a trusted query case; otherwise, null.</value>
        [XmlAttribute(AttributeName = "token")]
        public string Token
        {
            get { return token; }
            set { token = value; }
        }

        /// <summary>
        /// Gets or sets maximum number of updates to return in the response.
        /// </summary>
        /// <value>Maximum number of updates to return in the response.</value>
        [XmlIgnore]
        public Nullable<int> MaxSelect
        {
            // Ignored by XmlSerializer because a nullable int cannot be an XML attribute; written
            // as maxSelect below.
            get { return maxSelect; }
            set { maxSelect = value; }
        }
        #endregion

        #region Extensible Members

        /// <exception cref="ArgumentNullException"> is thrown when extraAttributes is null</exception>
        /// <exception cref="ArgumentNullException"> is thrown when xmlDocument is null</exception>
        protected override void AddExtraAttributesForSerializing(
            IList<XmlAttribute> extraAttributes,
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

            // The base attributes come first; the two optional ones follow only when set.
            base.AddExtraAttributesForSerializing(extraAttributes, xmlDocument);

            if (updatedSince != null)
            {
                var updatedSinceAtr = xmlDocument.CreateAttribute(updatedSinceAttribute);
                // Written as whole-second UTC, e.g. 2020-ish local 12:00:00.9 at UTC+1 becomes
                // "T11:00:00Z"; the fraction is dropped.
                updatedSinceAtr.Value = updatedSince.Value.ToUniversalTime().ToString(
                    "yyyy-MM-ddTHH:mm:ssZ",
                    CultureInfo.InvariantCulture);

                extraAttributes.Add(updatedSinceAtr);
            }

            if (maxSelect != null)
            {
                var maxSelectAtr = xmlDocument.CreateAttribute(maxSelectAttribute);
                // Invariant culture keeps digits plain, so no group separators are written
                // whatever the thread culture.
                maxSelectAtr.Value = maxSelect.Value.ToString(
                    CultureInfo.InvariantCulture);

                extraAttributes.Add(maxSelectAtr);
            }
        }

        /// <exception cref="ArgumentNullException"> is thrown when xmlAttribute is null</exception>
        protected override void DeserializeExtraAttribute(XmlAttribute xmlAttribute)
        {
            if (xmlAttribute == null)
            {
                throw new ArgumentNullException("xmlAttribute");
            }

            // Each known name is matched ordinally; anything else falls through to the base.
            if (StringComparer.Ordinal.Equals(xmlAttribute.Name, updatedSinceAttribute))
            {
                // The "Z" value is read back as local time, so Kind differs from what was written.
                updatedSince = Convert.ToDateTime(xmlAttribute.Value, CultureInfo.InvariantCulture);
            }
            else if (StringComparer.Ordinal.Equals(xmlAttribute.Name, maxSelectAttribute))
            {
                // A non-numeric or out-of-range value throws FormatException or OverflowException
                // here.
                maxSelect = Convert.ToInt32(xmlAttribute.Value, CultureInfo.InvariantCulture);
            }
            else
            {
                base.DeserializeExtraAttribute(xmlAttribute);
            }
        }
        #endregion
    }
}
