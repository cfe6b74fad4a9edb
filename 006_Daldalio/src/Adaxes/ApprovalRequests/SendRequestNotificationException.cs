/*
 * Signals that an approval request notification could not be sent. The parameterless constructor
 * takes its message from the resource string for that failure, and the other constructors pass
 * their message and inner exception on to Exception.
 */
namespace Daldalio.Adaxes.ApprovalRequests
{
    using System;

    using Daldalio.Adaxes.Resources;

    public class SendRequestNotificationException : Exception
    {
         public SendRequestNotificationException()
             : base(Strings.ErrorFailedToSendApprovalRequestNotification)
         { }

         public SendRequestNotificationException(string message)
             : base(message)
         { }

         public SendRequestNotificationException(string message, Exception innerException)
             : base(message, innerException)
         { }
    }
}
