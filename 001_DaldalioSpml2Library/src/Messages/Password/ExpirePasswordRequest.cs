namespace Daldalio.Spml2Library.Messages.Password
{
    using System;
    using System.ComponentModel;

    using System.Xml.Serialization;
    using Daldalio.Spml2Library.Messages.Core;

    /// <summary>
    /// Represents an expirePasswordRequest element of the Password schema.
    /// </summary>
    [XmlRoot(ElementName, Namespace = SpmlSchema.Passwords)]
    public class ExpirePasswordRequest : RequestWithPsoId
    {
        /// <summary>
        /// Defines the value of the remainingLogins attribute.
        /// </summary>
        private const int defaultRemainingLogins = 1;

        /// <summary>
        /// Defines the name of the corresponding XML element.
        /// </summary>
        public const string ElementName = "expirePasswordRequest";

        private int remainingLogins;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpirePasswordRequest"/> class.
        /// </summary>
        public ExpirePasswordRequest()
        {
            // The parameterless constructor, which the XML serializer uses, starts at 1 so that a
            // missing remainingLogins attribute reads as 1.
            this.remainingLogins = defaultRemainingLogins;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpirePasswordRequest"/> class
        /// with the specified PSO ID.
        /// </summary>
        /// <param name="psoId">The PSO ID associated with this operation.</param>
        public ExpirePasswordRequest(PsoIdentifier psoId)
            : this(psoId, defaultRemainingLogins)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpirePasswordRequest"/> class
        /// with the specified PSO ID and remaining logins value.
        /// </summary>
        /// <param name="psoId">The PSO ID associated with this operation.</param>
        /// <param name="remainingLogins">The number of remaining logins a user will have before
        /// the password expires.</param>
        public ExpirePasswordRequest(PsoIdentifier psoId, int remainingLogins)
            : this(psoId, remainingLogins, null, ExecutionMode.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpirePasswordRequest"/> class
        /// with the specified PSO ID, remaining logins value, request Id and <see cref="ExecutionMode"/>.
        /// </summary>
        /// <param name="psoId">The PSO ID associated with this operation.</param>
        /// <param name="remainingLogins">The number of remaining logins a user will have before
        /// the password expires.</param>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="executionMode">The execution mode.</param>
        public ExpirePasswordRequest(
            PsoIdentifier psoId, int remainingLogins, string requestId, ExecutionMode executionMode)
            : base(psoId, requestId, executionMode)
        {
            // Any int is stored as given; zero or negative values are not checked.
            this.remainingLogins = remainingLogins;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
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

            ExpirePasswordRequest request = obj as ExpirePasswordRequest;

            if (request == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            // Base equality covers the PSO ID and request data; only the login count is added
            // here.
            return this.RemainingLogins == request.RemainingLogins;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The int is XORed in directly, so for example counts 1 and 2 change the hash in its
            // low bits.
            return base.GetHashCode()
                   ^ this.RemainingLogins
                   ^ 203915786;
        }

        /// <summary>
        /// Gets or sets the number of remaining logins a user will have before the password expires.
        /// </summary>
        [DefaultValue(defaultRemainingLogins)]
        [XmlAttribute(SpmlSchema.RemainingLogins)]
        public int RemainingLogins
        {
            get
            {
                return this.remainingLogins;
            }

            set
            {
                this.remainingLogins = value;
            }
        }
    }
}
