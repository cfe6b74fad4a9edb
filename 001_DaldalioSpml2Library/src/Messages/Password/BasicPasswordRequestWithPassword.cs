namespace Daldalio.Spml2Library.Messages.Password
{
    using System;
    using System.Xml.Serialization;

    using Daldalio.Spml2Library.Messages.Core;

    /// <summary>
    /// Represents the base class for all requests that contain a password.
    /// </summary>
    public abstract class BasicPasswordRequestWithPassword : RequestWithPsoId
    {
        private string password;

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicPasswordRequestWithPassword"/> class.
        /// </summary>
        protected BasicPasswordRequestWithPassword() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicPasswordRequestWithPassword"/> class.
        /// </summary>
        /// <param name="psoId">The <see cref="PsoIdentifier"/>.</param>
        /// <param name="password">The password.</param>
        /// <param name="requestId">The request ID.</param>
        /// <param name="executionMode">The <see cref="ExecutionMode"/>.</param>
        protected BasicPasswordRequestWithPassword(PsoIdentifier psoId, string password, string requestId, ExecutionMode executionMode)
            : base(psoId, requestId, executionMode)
        {
            // Only null is rejected; an empty password is allowed.
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            this.password = password;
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

            BasicPasswordRequestWithPassword request = obj as BasicPasswordRequestWithPassword;

            if (request == null)
            {
                return false;
            }

            // Base equality covers the PSO ID, request ID and execution mode; the password is then
            // compared ordinally, case-sensitive.
            if (!base.Equals(obj))
            {
                return false;
            }

            return StringComparer.Ordinal.Equals(this.Password, request.Password);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The password hash is ordinal to match Equals.
            return base.GetHashCode()
                   ^ (this.Password == null ? 0 : StringComparer.Ordinal.GetHashCode(this.Password))
                   ^ 622270326;
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        /// <exception cref="T:System.ArgumentNullException">The value to set is null.</exception>
        [XmlElement(ElementName = SpmlSchema.Password)]
        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                // Same rule as the constructor: null is rejected, an empty string is accepted.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.password = value;
            }
        }
    }
}
