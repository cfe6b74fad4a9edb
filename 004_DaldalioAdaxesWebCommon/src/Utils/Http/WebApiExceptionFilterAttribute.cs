/*
 * Exception filter that turns any exception thrown by a Web API action into a response. A
 * sync-execution-limit exception becomes 202 Accepted with the operation id as the body, and every
 * other exception becomes an HttpError whose message is the exception's message. A WebApiException
 * supplies its own status, details and additional data. Other types are mapped by type to 403,
 * 440, 400 or 500, with the inner exception's message added as Details.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;

using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Common.Directory.Operations;

namespace Daldalio.Adaxes.Web.Common.Utils.Http
{
    public class WebApiExceptionFilterAttribute : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (context.Exception == null)
            {
                return;
            }

            // Checked before anything else so that a long-running operation is reported as
            // accepted work rather than as an error.
            SyncExecutionLimitExceededException syncExecutionLimitExceededException =
                context.Exception as SyncExecutionLimitExceededException;
            if (syncExecutionLimitExceededException != null)
            {
                var response = context.Request.CreateResponse(
                    HttpStatusCode.Accepted, syncExecutionLimitExceededException.AyncOperationExecutionId);
                context.Response = response;
                return;
            }

            // All the other exceptions are returned in the common Error object.
            HttpError error = new HttpError(context.Exception.Message);
            WebApiException webApiException = context.Exception as WebApiException;
            HttpStatusCode statusCode;
            if (webApiException != null)
            {
                statusCode = webApiException.Status;
                // Details and AdditionalData are added even when null, so both keys are present in
                // the error for every WebApiException.
                error.Add("Details", webApiException.Details);
                error.Add("AdditionalData", webApiException.AdditionalData);
            }
            else
            {
                // The tests run in order and the first match wins; a type that matches none of
                // them falls through to 500.
                if (context.Exception is UnauthorizedAccessException)
                {
                    statusCode = HttpStatusCode.Forbidden;

                    // Add a flag indicating, that an auth token is invalid and
                    // needs to be renewed.
                    if (context.Exception is AuthTokenInvalidException)
                    {
                        error.Add("Reason", "authRequired");
                    }
                }
                else if (context.Exception is LogonFailureException)
                {
                    statusCode = (HttpStatusCode) 440; // Login time-out.
                }
                else if (context.Exception is ArgumentNullException)
                {
                    statusCode = HttpStatusCode.BadRequest;
                }
                else
                {
                    statusCode = HttpStatusCode.InternalServerError;
                }

                if (context.Exception.InnerException != null)
                {
                    error.Add("Details", context.Exception.InnerException.Message);
                }
            }

            context.Response = context.Request.CreateErrorResponse(statusCode, error);
        }
    }
}
