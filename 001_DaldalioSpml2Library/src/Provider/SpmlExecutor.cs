using System;
using Daldalio.Spml2Library.Configuration;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Provider
{
    /// <summary>
    /// Abstract base class for executors of operation specific
    /// tasks (e.g. adding, modifying, deleting object).
    /// </summary>
    public abstract class SpmlExecutor : ISpmlExecutor, IConfigurableObject
    {
        /// <summary>
        /// Executes request and generates a corresponding response.
        /// </summary>
        /// <param name="request">The request SPML message or message
        /// part that causes dispatching of an executor and thus creating
        /// a corresponding response.
        /// </param>
        /// <returns>The SPML response. From the point of the executor
        /// the return value indicates whether the executor was able
        /// (or intended) to execute request. 
        /// The framework still provides reaction on any exceptions
        /// that are <see cref="System.Exception"/> objects
        /// and could be thrown or not from the executor.
        /// </returns>
        /// <remarks>
        /// This method could receive any kind of request independently
        /// for what kind of executor this method was called. This means
        /// the framework doesn't prevalidate requests.
        /// E.g. attempt to select in an updater or update (modify, delete)
        /// in an iterator.
        /// Error could be reported to the consumer if this method
        /// returns an instance of <see cref="Response"/> that
        /// has a status <see cref="StatusCode.Failure"/>
        /// or it could throw an exception.
        /// When the framework receives <see cref="Response"/> it
        /// just serializes it to the consumer side.
        /// If the framework gets an exception it logs appropriate information
        /// about the exception and creates a new response with form
        /// <c>ResponseType response = new ResponseType();
        /// response.Status = StatusCode.Failure;
        /// response.ErrorCode = ErrorCode.CustomError;
        /// response.ErrorMessages.Add(exception.Message);
        /// </c>
        /// </remarks>
        public abstract Response Execute(Request request);

        #region IConfigurableObject Members

        /// <inheritdoc />
        public virtual void Configure(InitObjectElement configurationElement)
        {
        }
        #endregion

        #region Utility methods

        /// <summary>
        /// Converts <paramref name="response"/> to failure
        /// and applies appropriate information to it.
        /// </summary>
        /// <param name="response">The response to convert to failure.</param>
        /// <param name="errorCode">The error code normally from <see cref="ErrorCode"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="response"/> is <c>null</c>.
        /// </exception>
        protected static void FailResponse(
            Response response, ErrorCode errorCode)
        {
            // The failure is recorded without an error message.
            FailResponse(response, errorCode, null);
        }

        /// <summary>
        /// Converts <paramref name="response"/> to failure
        /// and applies appropriate information to it.
        /// </summary>
        /// <param name="response">The response to convert to failure.
        /// </param>
        /// <param name="errorCode">The error code normally from <see cref="ErrorCode"/>.
        /// </param>
        /// <param name="errorMessage">The error message.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="response"/> is <c>null</c>.
        /// </exception>
        protected static void FailResponse(
            Response response, ErrorCode errorCode, string errorMessage)
        {
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }
            // Status and error code are overwritten, while existing error messages are kept and
            // the new one is appended.
            response.Status = StatusCode.Failure;
            response.ErrorCode = errorCode;
            // A null or empty message adds nothing to ErrorMessages.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                response.ErrorMessages.Add(errorMessage);
            }
        }

        #endregion
    }
}
