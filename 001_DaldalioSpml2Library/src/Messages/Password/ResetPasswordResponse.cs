namespace Daldalio.Spml2Library.Messages.Password
{
    using System;
    using System.Xml.Serialization;

    using Daldalio.Spml2Library.Messages.Core;

    /// <summary>
    /// Represents the resetPasswordResponse element of the Password schema.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName, Namespace = SpmlSchema.Passwords)]
    public class ResetPasswordResponse : Response
    {
        /// <summary>
        /// Defines the name of the corresponding XML element.
        /// </summary>
        public const string ElementName = "resetPasswordResponse";

        private string password;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPasswordResponse"/> class.
        /// </summary>
        public ResetPasswordResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPasswordResponse"/> class.
        /// </summary>
        /// <param name="password">The password.</param>
        public ResetPasswordResponse(string password)
            : this(password, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPasswordResponse"/> class.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="requestId">The request ID.</param>
        public ResetPasswordResponse(string password, string requestId)
            : base (StatusCode.Success, requestId)
        {
            // Only the success constructor sets a password; the error constructor leaves it null.
            this.password = password;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPasswordResponse"/> class
        /// with the specified <see cref="ErrorCode"/> value, error message,
        /// and request ID.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="requestId">The request ID.</param>
        public ResetPasswordResponse(ErrorCode errorCode, string errorMessage, string requestId)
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

            ResetPasswordResponse response = obj as ResetPasswordResponse;

            if (response == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            // Ordinal comparison; two null passwords count as equal.
            return StringComparer.Ordinal.Equals(this.Password, response.Password);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // A null password adds 0, matching the way Equals treats two nulls as equal.
            return base.GetHashCode()
                   ^ (this.Password == null ? 0 : StringComparer.Ordinal.GetHashCode(this.Password))
                   ^ -2029584664;
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        [XmlElement(ElementName = SpmlSchema.Password)]
        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                // Unlike the request classes, this setter allows null, as an error response has no
                // password.
                this.password = value;
            }
        }
    }
}
