using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents a SPML <code>listTargetsResponse</code> element.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName, Namespace = SpmlNamespaces.Namespace)]
    public class ListTargetsResponse : Response
    {
        /// <summary>
        /// Gets the name used for this element when serialized.
        /// </summary>
        public new const string ElementName = "listTargetsResponse";

        /// <summary>
        /// Stays null in the error and default constructors until the Targets getter creates an
        /// empty collection.
        /// </summary>
        private Collection<Target> targets;

        /// <summary>
        /// Standard default constructor.
        /// </summary>
        public ListTargetsResponse()
        {
        }

        /// <summary>
        /// Constructs an instance of <see cref="ListTargetsResponse"/>.
        /// </summary>
        /// <param name="targets">
        /// One or more <see cref="Target"/> objects describing available SPML provisioning services.
        /// </param>
        public ListTargetsResponse(IList<Target> targets)
            : this(targets, null)
        {
        }

        /// <summary>
        /// Constructs an instance of <see cref="ListTargetsResponse"/>.
        /// </summary>
        /// <param name="targets">
        /// One or more <see cref="Target"/> objects describing available SPML provisioning services.
        /// </param>
        ///<param name="requestId">The ID of the corresponding request.</param>
        public ListTargetsResponse(IList<Target> targets, string requestId)
            : base(StatusCode.Success, requestId)
        {
            // A null list is rejected. An empty list is allowed and gives a success response with
            // no targets.
            if (targets == null)
            {
                throw new ArgumentNullException("targets");
            }
            // The entries are copied into a new collection, so later changes to the caller's list
            // are not reflected here. The Target objects themselves are shared.
            this.targets = new Collection<Target>();
            foreach (Target target in targets)
            {
                this.targets.Add(target);
            }
        }

        /// <summary>
        /// Constructs an instance of <see cref="ListTargetsResponse"/>.
        /// </summary>
        /// <param name="errorCode">The <see cref="ErrorCode"/> enum value indicating
        ///   the nature of the failure.</param>
        /// <param name="errorMessage">An optional error message meant for administrators and not end-users.</param>
        ///<param name="requestId">The ID of the corresponding request.</param>
        public ListTargetsResponse(ErrorCode errorCode, string errorMessage, string requestId)
            : base(errorCode, errorMessage, requestId)
        {
        }

        #region Object overrides

        /// <summary>
        /// Indicates whether the current object is equal to <paramref name="obj"/> by value.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="Object"/> to be compared with the current object.
        /// </param>
        /// <returns>
        /// <b>true</b> if <paramref name="obj"/> is equal to the current object by value; <b>false</b> otherwise.
        /// </returns>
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

            ListTargetsResponse response = obj as ListTargetsResponse;
            if (response == null)
            {
                return false;
            }
            if (!base.Equals(obj))
            {
                return false;
            }

            CollectionEqualityComparer<Target> targetComparer = new
                CollectionEqualityComparer<Target>();
            // Targets is never null because the getter creates it on demand. A response whose list
            // was never touched therefore equals one with an empty list.
            return targetComparer.AreEquivalent(this.Targets, response.Targets);
        }

        /// <summary>
        /// Serves as a hash function for a particular type, suitable for use in hashing algorithms and data structures
        /// like a hash table.
        /// </summary>
        /// <returns>
        /// An integer that represents the hash code for the current object.
        /// </returns>
        public override int GetHashCode()
        {
            CollectionEqualityComparer<Target> targetComparer = new
                CollectionEqualityComparer<Target>();
            // The null test never fires because the getter fills the field before it is read.
            return base.GetHashCode() ^
                (this.Targets == null ? 0 : targetComparer.GetHashCode(this.Targets)) ^
                -2116792553;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the target for a given profile.
        /// </summary>
        [XmlElement(ElementName = "target")]
        public Collection<Target> Targets
        {
            get
            {
                // Lazily created so that XmlSerializer and callers can add items without a null
                // check.
                if (this.targets == null)
                {
                    this.targets = new Collection<Target>();
                }
                return this.targets;
            }
            // Assigning null is allowed; the next get replaces it with an empty collection.
            set { this.targets = value; }
        }

        #endregion
    }
}
