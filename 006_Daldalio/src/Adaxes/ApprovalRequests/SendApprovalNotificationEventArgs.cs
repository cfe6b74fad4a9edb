namespace Daldalio.Adaxes.ApprovalRequests
{
    using System;

    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Provides data for the <c>SendApprovalNotification</c> events.
    /// </summary>
    public class SendApprovalNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// The message is never null; the constructor rejects null before storing it.
        /// </summary>
        private readonly MailMessage message;
        /// <summary>
        /// Null when no callback was supplied, including through the one-argument constructor.
        /// </summary>
        private readonly Action onSuccessfulSend;

        /// <param name="message">The message whose sending event has been raised.</param>
        public SendApprovalNotificationEventArgs(MailMessage message) : this (message, null)
        { }

        /// <param name="message">The message whose sending event has been raised.</param>
        /// <param name="onSuccessfulSend">The callback to be executed in case of successful sending of the message whose sending event has been raised.</param>
        public SendApprovalNotificationEventArgs (MailMessage message, Action onSuccessfulSend)
        {
            // Rejected here so that Message never returns null to event handlers.
            ExceptionHelper.ThrowIfNull(message, "message");

            this.message = message;
            this.onSuccessfulSend = onSuccessfulSend;
        }

        public MailMessage Message {
            get { return message; }
        }

        /// <returns>The callback to be executed in case of successful sending of the message whose sending event has been raised. Can be null.</returns>
        public Action OnSuccessfulSend
        {
            get { return onSuccessfulSend; }
        }
    }
}
