using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents a SPML <code>listTargetsRequest</code> element.
    /// </summary>
    [XmlRoot(ElementName, Namespace = SpmlNamespaces.Namespace)]
    public class ListTargetsRequest : Request
    {
        /// <summary>
        /// Gets the name used for this element when serialized.
        /// </summary>
        public new const string ElementName = "listTargetsRequest";

        /// <summary>
        /// Null means no profile attribute is written.
        /// </summary>
        private string profile;

        /// <summary>
        /// Standard default constructor.
        /// </summary>
        public ListTargetsRequest()
        {
        }

        /// <summary>
        /// Constructs an instance of <see cref="ListTargetsRequest"/>.
        /// </summary>
        /// <param name="profileUri">A string reference to a predefined pre-agreed upon target profile identifier or null.</param>
        public ListTargetsRequest(string profileUri)
            : this(profileUri, null, ExecutionMode.None)
        {
        }

        /// <summary>
        /// Constructs an instance of <see cref="ListTargetsRequest"/>.
        /// </summary>
        /// <param name="profileUri">A string reference to a predefined pre-agreed upon target profile identifier or null.</param>
        /// <param name="requestId">The request id.</param>
        /// <param name="executionMode">The <see cref="ExecutionMode"/> of the request.</param>
        public ListTargetsRequest(string profileUri, string requestId, ExecutionMode executionMode) : base(requestId, executionMode)
        {
            // Null is allowed and leaves the profile unset.
            this.Profile = profileUri;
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

            ListTargetsRequest request = obj as ListTargetsRequest;
            if (request == null)
            {
                return false;
            }

            // Object.Equals treats two null profiles as equal and uses string value equality
            // otherwise.
            return base.Equals(obj) &&
                     Object.Equals(this.Profile, request.Profile);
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
            // A null profile adds 0. String.GetHashCode follows the same ordinal equality as
            // Object.Equals on strings.
            return base.GetHashCode() ^
                (this.Profile == null ? 0 : this.Profile.GetHashCode()) ^
                1391735605;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the profile used.
        /// </summary>
        [XmlAttribute("profile")]
        public string Profile
        {
            get { return this.profile; }
            set { this.profile = value; }
        }

        #endregion
    }
}
