namespace Daldalio.Spml2Library.Messages.Password
{
    using System;

    using System.Xml.Serialization;

    using Daldalio.Spml2Library.Messages.Core;

    /// <summary>
    /// Represents an resetPasswordRequest element of the Password schema.
    /// </summary>
    [XmlRoot(ElementName, Namespace = SpmlSchema.Passwords)]
    public class ResetPasswordRequest : RequestWithPsoId
    {
        /// <summary>
        /// Defines the name of the corresponding XML element.
        /// </summary>
        public const string ElementName = "resetPasswordRequest";

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPasswordRequest"/> class.
        /// </summary>
        public ResetPasswordRequest() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPasswordRequest"/> class.
        /// </summary>
        /// <param name="psoId">The <see cref="PsoIdentifier"/>.</param>
        public ResetPasswordRequest(PsoIdentifier psoId)
            : this(psoId, null, ExecutionMode.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPasswordRequest"/> class.
        /// </summary>
        /// <param name="psoId">The <see cref="PsoIdentifier"/>.</param>
        /// <param name="requestId">The request ID.</param>
        /// <param name="executionMode">The <see cref="ExecutionMode"/>.</param>
        public ResetPasswordRequest(PsoIdentifier psoId, string requestId, ExecutionMode executionMode)
            : base(psoId, requestId, executionMode)
        {
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// <see langword="true"/> if the specified object  is equal to the current object; otherwise, <see langword="false"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // No fields of its own; the type check keeps it unequal to other requests on the same
            // PSO.
            return base.Equals(obj) && obj is ResetPasswordRequest;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The class constant separates this hash from other request types with the same base
            // state.
            return base.GetHashCode() ^ -440008484;
        }
    }
}
