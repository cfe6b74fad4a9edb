namespace Daldalio.Spml2Library.Messages.Password
{
    using System;
    using System.ComponentModel;

    using System.Xml.Serialization;

    using Daldalio.Spml2Library.Messages.Core;

    /// <summary>
    /// Represents a validatePasswordResponse element of the Password schema.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName, Namespace = SpmlSchema.Passwords)]
    public class ValidatePasswordResponse : Response
    {
        /// <summary>
        /// Defines the name of the corresponding XML element.
        /// </summary>
        public const string ElementName = "validatePasswordResponse";

        private bool isValidPassword;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidatePasswordResponse"/> class.
        /// </summary>
        public ValidatePasswordResponse() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidatePasswordResponse"/> class
        /// with the specified value indicating if the password is valid or not.
        /// </summary>
        /// <param name="isValidPassword">Value indicating if the password is valid or not.</param>
        public ValidatePasswordResponse(bool isValidPassword)
            : this(isValidPassword, StatusCode.Success, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidatePasswordResponse"/> class
        /// with the specified value indicating if the password is valid or not,
        /// <see cref="StatusCode"/> and request ID.
        /// </summary>
        /// <param name="isValidPassword">Value indicating if the password is valid or not.</param>
        /// <param name="status">The status of the response.</param>
        /// <param name="requestId">The request ID.</param>
        /// <remarks>The <paramref name="status"/> should be set with either the <see cref="StatusCode.Success"/> or
        /// <see cref="StatusCode.Pending"/> value. The latter indicates that
        /// the operation is pending and execution status should be checked for the response
        /// in a batch where execution mode for the request is set to asynchronous.</remarks>
        public ValidatePasswordResponse(bool isValidPassword, StatusCode status, string requestId)
            : base(status, requestId)
        {
            // The flag is stored whatever the status is, so a pending response can still carry
            // false.
            this.isValidPassword = isValidPassword;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidatePasswordResponse"/> class
        /// with the specified <see cref="ErrorCode"/> value, error message,
        /// and request ID.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="requestId">The request ID.</param>
        public ValidatePasswordResponse(ErrorCode errorCode, string errorMessage, string requestId)
            : base(errorCode, errorMessage, requestId)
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
            if (obj == this)
            {
                return true;
            }

            if (obj == null)
            {
                return false;
            }

            ValidatePasswordResponse response = obj as ValidatePasswordResponse;

            if (response == null)
            {
                return false;
            }

            // Base equality covers status, error and request ID; the validity flag is compared
            // after that.
            if (!base.Equals(obj))
            {
                return false;
            }

            return this.IsValidPassword == response.IsValidPassword;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // A bool hash is 1 for true and 0 for false, so the flag only moves the lowest bit.
            return base.GetHashCode()
                   ^ this.IsValidPassword.GetHashCode()
                   ^ -944918191;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the supplied password is valid or not.
        /// </summary>
        /// <value>Value indicating if the password is valid or not.</value>
        [DefaultValue(false)]
        [XmlAttribute(SpmlSchema.Valid)]
        public bool IsValidPassword
        {
            get
            {
                return this.isValidPassword;
            }

            set
            {
                this.isValidPassword = value;
            }
        }
    }
}
