namespace Daldalio.Spml2Library.Messages.Password
{
    using System;

    using System.Xml.Serialization;
    using Daldalio.Spml2Library.Messages.Core;

    /// <summary>
    /// Represents a setPasswordRequest element of the Password schema.
    /// </summary>
    [XmlRoot(ElementName, Namespace = SpmlSchema.Passwords)]
    public class SetPasswordRequest : BasicPasswordRequestWithPassword
    {
        /// <summary>
        /// Defines the name of the corresponding XML element.
        /// </summary>
        public const string ElementName = "setPasswordRequest";

        private string currentPassword;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetPasswordRequest"/> class.
        /// </summary>
        public SetPasswordRequest() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetPasswordRequest"/> class.
        /// </summary>
        /// <param name="psoId">The <see cref="PsoIdentifier"/>.</param>
        /// <param name="password">The new password.</param>
        /// <param name="currentPassword">The current password.</param>
        public SetPasswordRequest(PsoIdentifier psoId, string password, string currentPassword)
            : this(psoId, password, currentPassword, null, ExecutionMode.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetPasswordRequest"/> class.
        /// </summary>
        /// <param name="psoId">The <see cref="PsoIdentifier"/>.</param>
        /// <param name="password">The new password.</param>
        /// <param name="currentPassword">The current password.</param>
        /// <param name="requestId">The request ID.</param>
        /// <param name="executionMode">The <see cref="ExecutionMode"/>.</param>
        public SetPasswordRequest(PsoIdentifier psoId, string password, string currentPassword, string requestId, ExecutionMode executionMode)
            : base(psoId, password, requestId, executionMode)
        {
            // The current password may be null, unlike the new password, which the base class
            // requires.
            this.currentPassword = currentPassword;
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

            SetPasswordRequest request = obj as SetPasswordRequest;

            if (request == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            // Base equality already checks the new password; this adds the current one, compared
            // ordinally.
            return StringComparer.Ordinal.Equals(this.CurrentPassword, request.CurrentPassword);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // A null current password adds 0, so it hashes the same as any other null.
            return base.GetHashCode()
                   ^ (this.CurrentPassword == null ? 0 : StringComparer.Ordinal.GetHashCode(this.CurrentPassword))
                   ^ 1373687627;
        }

        /// <summary>
        /// Gets or sets the current password.
        /// </summary>
        /// <value>The current password.</value>
        [XmlElement(ElementName = SpmlSchema.CurrentPassword)]
        public string CurrentPassword
        {
            get
            {
                return this.currentPassword;
            }

            set
            {
                this.currentPassword = value;
            }
        }
    }
}
