using System;
using System.Runtime.Serialization;

using AdsiResources = Daldalio.Adaxes.Adsi.Resources.Strings;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>Represents InvalidAuthenticationTokenException that throws by Adm API server.</summary>
    [Serializable]
    public class InvalidAuthenticationTokenException : Exception
    {
        private const string fieldNameReason = "reason";

        /// <summary>
        /// The reason is stored as a nullable int so that it serializes as a plain Int32, and so
        /// that "no reason" is simply left out.
        /// </summary>
        private int? reason;

        /// <summary>Initializes a new instance of the <see cref="InvalidAuthenticationTokenException"/> class.</summary>
        public InvalidAuthenticationTokenException()
            : this(AdsiResources.ErrorAuthTokenIsInvalid)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="InvalidAuthenticationTokenException"/> class.</summary>
        public InvalidAuthenticationTokenException(AuthTicketRevokeReason reason)
            : this(AdsiResources.ErrorAuthTokenIsInvalid, reason)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="InvalidAuthenticationTokenException"/> class.</summary>
        /// <param name="message">Message string to use.</param>
        /// <param name="reason">The reason the ticket has been revoked.</param>
        public InvalidAuthenticationTokenException(
            string message,
            AuthTicketRevokeReason? reason = null)
            : base(message)
        {
            // A null reason stays null, so RevokeReason reports that no reason was given.
            this.reason = (int?)reason;
        }

        /// <summary>Initializes a new instance of the <see cref="InvalidAuthenticationTokenException"/> class.</summary>
        /// <param name="message">Exception message.</param>
        /// <param name="reason">AuthTicketRevokeReason instance.</param>
        /// <param name="innerException">Inner exception</param>
        public InvalidAuthenticationTokenException(
            string message,
            AuthTicketRevokeReason reason,
            Exception innerException)
            : base(message, innerException)
        {
            this.reason = (int)reason;
        }

        /// <summary>Initializes a new instance of the <see cref="InvalidAuthenticationTokenException"/> class.</summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Serialization streaming context</param>
        protected InvalidAuthenticationTokenException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Utils.ExceptionHelper.ThrowIfNull(info, nameof(info));

            try
            {
                // Data written without a reason has no such entry. GetInt32 then throws
                // SerializationException, and the reason is left null.
                this.reason = info.GetInt32(fieldNameReason);
            }
            catch (SerializationException)
            { }
        }

        /// <summary>When overridden in a derived class, sets the <see cref="SerializationInfo"/>
        /// with information about the exception.</summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual information about the
        /// source or destination.
        /// </param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Utils.ExceptionHelper.ThrowIfNull(info, nameof(info));

            base.GetObjectData(info, context);

            // The reason is written only when it has a value. This matches the tolerant read in
            // the deserializing constructor.
            if (this.reason.HasValue)
            {
                info.AddValue(fieldNameReason, this.reason.Value);
            }
        }

        /// <summary>Gets the AuthTicketRevokeReason from the revoked ticket.</summary>
        public AuthTicketRevokeReason? RevokeReason
        {
            // The stored int is cast back without being checked, so a value that is not defined in
            // the enum passes through unchanged.
            get { return reason.HasValue ? (AuthTicketRevokeReason)reason.Value : (AuthTicketRevokeReason?)null; }
        }
    }
}
