using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Updates
{
    /// <summary>
    /// UpdatesResponse class.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRoot(
        ElementName = UpdatesResponse.ElementName,
        Namespace = "urn:oasis:names:tc:SPML:2:0:updates")]
    public class UpdatesResponse
        : Response
    {
        #region Public constants
        /// <summary>
        /// Name of the XML element.
        /// </summary>
        public const string ElementName = "updatesResponse";

        #endregion

        #region Internal constants
        private const string tokenAttribute = "token";
        #endregion

        #region Internal members

        /// <summary>
        /// Null until first read or until the constructor gets a list; the getter then makes an
        /// empty one.
        /// </summary>
        private Collection<Update> updates;
        private ResultsIterator iterator;
        private string token;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatesResponse"/> class.
        /// </summary>
        public UpdatesResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatesResponse"/> class.
        /// </summary>
        /// <param name="updates">Updates that match the search. If results of the response are limited by
        /// the maxSelect value or the providerMaxSelect value, this updatesResponse optionally includes
        /// an iterator element, which is used in the iterateRequest message to retrieve the next range of
        /// updates. If there are no more updates, the iterator element is omitted.</param>
        public UpdatesResponse(
            IList<Update> updates)
            : this(updates, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatesResponse"/> class.
        /// </summary>
        /// <param name="updates">Updates that match the search. If results of the response are limited by
        /// the maxSelect value or the providerMaxSelect value, this updatesResponse optionally includes
        /// an iterator element, which is used in the iterateRequest message to retrieve the next range of
        /// updates. If there are no more updates, the iterator element is omitted.</param>
        /// <param name="iterator">An optional iterator element.</param>
        public UpdatesResponse(
            IList<Update> updates,
            ResultsIterator iterator)
            : this(updates, iterator, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatesResponse"/> class.
        /// </summary>
        /// <param name="updates">Updates that match the search. If results of the response are limited by
        /// the maxSelect value or the providerMaxSelect value, this updatesResponse optionally includes
        /// an iterator element, which is used in the iterateRequest message to retrieve the next range of
        /// updates. If there are no more updates, the iterator element is omitted.</param>
        /// <param name="iterator">An optional iterator element.</param>
        /// <param name="token">Token identifying this change log. The requester may use 
        /// this to request changes relative to this token in a subsequent search request if the requester 
        /// does not specify the updatedSince attribute. Providers may prune the change log as entries 
        /// become obsolete. Future requests for changes relative to pruned entries will result in an error 
        /// response, and the requester would have to retrieve a new baseline.</param>
        public UpdatesResponse(
            IList<Update> updates,
            ResultsIterator iterator,
            string token)
            : this(updates, iterator, token, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatesResponse"/> class.
        /// </summary>
        /// <param name="updates">Updates that match the search. If results of the response are limited by
        /// the maxSelect value or the providerMaxSelect value, this updatesResponse optionally includes
        /// an iterator element, which is used in the iterateRequest message to retrieve the next range of
        /// updates. If there are no more updates, the iterator element is omitted.</param>
        /// <param name="iterator">An optional iterator element.</param>
        /// <param name="token">Token identifying this change log. The requester may use 
        /// this to request changes relative to this token in a subsequent search request if the requester 
        /// does not specify the updatedSince attribute. Providers may prune the change log as entries 
        /// become obsolete. Future requests for changes relative to pruned entries will result in an error 
        /// response, and the requester would have to retrieve a new baseline.</param>
        /// <param name="requestId">Unique identifier of the request.</param>
        public UpdatesResponse(
            IList<Update> updates,
            ResultsIterator iterator,
            string token,
            string requestId)
            : base(StatusCode.Success, requestId)
        {
            // The input is copied into a new collection, so later changes to the caller's list do
            // not show here, but the Update objects are shared.
            if (updates != null)
            {
                this.updates = new Collection<Update>();
                foreach (var update in updates)
                {
                    this.updates.Add(update);
                }
            }

            // Iterator and token may be null; a null iterator means there are no more pages.
            this.iterator = iterator;
            this.token = token;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatesResponse"/> class.
        /// </summary>
        /// <param name="errorCode">Error code value for the request.</param>
        /// <param name="errorMessage">Detailed error message.</param>
        /// <param name="requestId">Unique identifier of the request.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when errorCode value is null.</exception>
        public UpdatesResponse(
            ErrorCode errorCode,
            string errorMessage,
            string requestId)
            : base(errorCode, errorMessage, requestId)
        {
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

            var target = obj as UpdatesResponse;

            if (target == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            var updatesEqualityComparer = new CollectionEqualityComparer<Update>();

            // The getter turns a null list into an empty one, so null and empty updates compare
            // equal.
            if (!updatesEqualityComparer.AreEquivalent(this.Updates, target.Updates))
            {
                return false;
            }

            // Tokens compare ordinally, so case differences make responses unequal.
            return object.Equals(this.Iterator, target.Iterator) && StringComparer.Ordinal.Equals(Token, target.Token);


        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code for the current object.</returns>
        /// <seealso cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // The same collection comparer as Equals keeps equal responses hashing alike.
            var updatesEqualityComparer = new CollectionEqualityComparer<Update>();

            return base.GetHashCode()
                   ^ (Updates == null ? 0 : updatesEqualityComparer.GetHashCode(Updates))
                   ^ (Iterator == null ? 0 : Iterator.GetHashCode())
                   ^ (Token == null ? 0 : StringComparer.Ordinal.GetHashCode(Token))
                   ^ 570928721;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the updates that match the search.
        /// </summary>
        /// <value>Updates that match the search.</value>
        [System.Xml.Serialization.XmlElement(ElementName = "update")]
        public Collection<Update> Updates
        {
            get
            {
                // Lazy creation lets XmlSerializer and callers add updates without a null check.
                if (updates == null)
                {
                    updates = new Collection<Update>();
                }

                return updates;
            }
            set { updates = value; }
        }

        /// <summary>
        /// Gets or sets the optional iterator element.
        /// In the event of some error in the request, it can equal to <c>null</c>.
        /// </summary>
        /// <value>The optional iterator element.</value>
        /// <remarks>
        /// In the event of some error in the request, it can equal to <c>null</c>.
        /// </remarks>
        [System.Xml.Serialization.XmlElement(ElementName = "iterator")]
        public ResultsIterator Iterator
        {
            get { return iterator; }
            set { iterator = value; }
        }

        /// <summary>
        /// Gets or sets token identifying this change log.
        /// Token identifying this change log. The requester may use this to request changes
        /// relative to this token in a subsequent search request if the requester does not
        /// specify the updatedSince attribute. Providers may prune the change log as entries
        /// become obsolete. Future requests for changes relative to pruned entries will resultin
        /// an error response, and the requester would have to retrieve a new baseline.
        /// </summary>
        /// <value>Token identifying this change log.</value>
        [System.Xml.Serialization.XmlAttribute("token")]
        public string Token
        {
            get { return token; }
            set { token = value; }
        }
        #endregion
    }
}
