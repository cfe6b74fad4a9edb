namespace Daldalio.Spml2Library.Messages.Password
{
    using System;

    using System.Xml.Serialization;

    using Daldalio.Spml2Library.Messages.Core;

    /// <summary>
    /// Represents a validatePasswordRequest element of the Password schema.
    /// </summary>
    [XmlRoot(ElementName, Namespace = SpmlSchema.Passwords)]
    public class ValidatePasswordRequest : BasicPasswordRequestWithPassword
    {
        /// <summary>
        /// Defines the name of the corresponding XML element.
        /// </summary>
        public const string ElementName = "validatePasswordRequest";

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidatePasswordRequest"/> class.
        /// </summary>
        public ValidatePasswordRequest() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidatePasswordRequest"/> class
        /// with the specified PSO ID and password.
        /// </summary>
        /// <param name="psoId">The <see cref="PsoIdentifier"/>.</param>
        /// <param name="password">The password to validate.</param>
        public ValidatePasswordRequest(PsoIdentifier psoId, string password)
            : this (psoId, password, null, ExecutionMode.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidatePasswordRequest"/> class.
        /// </summary>
        /// <param name="psoId">The <see cref="PsoIdentifier"/>.</param>
        /// <param name="password">The password to validate.</param>
        /// <param name="requestId">The request ID.</param>
        /// <param name="executionMode">The <see cref="ExecutionMode"/>.</param>
        public ValidatePasswordRequest(PsoIdentifier psoId, string password, string requestId, ExecutionMode executionMode)
            : base (psoId, password, requestId, executionMode)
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
            // No fields of its own; the type check separates it from SetPasswordRequest, which has
            // the same base fields.
            return base.Equals(obj) && obj is ValidatePasswordRequest;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The class constant keeps this hash apart from SetPasswordRequest objects with the
            // same password.
            return base.GetHashCode() ^ -267297073;
        }
    }
}
