/*
 * Turns an exception into a plain message-and-details pair that can be sent in responses.
 */
using System;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    // This is the class that should be used in responses instead of Exception
    public class FatalError
    {
        public string Message { get; set; }
        public string Details { get; set; }

        /// <summary>
        /// Leaves both properties null, for callers that set them afterwards.
        /// </summary>
        public FatalError()
        {
        }

        /// <summary>
        /// Details comes from the Description of a SelectNearestServiceException. Otherwise it
        /// comes from the inner exception's message when that differs from the outer message. In
        /// every other case Details stays null.
        /// </summary>
        public FatalError(Exception exception)
        {
            if (exception == null)
                throw new ArgumentNullException("exception");

            Message = exception.Message;

            var selectNearestServiceException = exception as SelectNearestServiceException;
            if (selectNearestServiceException != null)
            {
                Details = selectNearestServiceException.Description;
            }
            else if ((exception.InnerException != null) && (exception.InnerException.Message != exception.Message))
            {
                Details = exception.InnerException.Message;
            }
        }
    }
}
