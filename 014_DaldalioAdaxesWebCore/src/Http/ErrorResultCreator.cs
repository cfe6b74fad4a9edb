/*
 * Turns an exception raised while serving a Web API request into an HTTP response. CreateErrorFor
 * first answers the synchronous-limit case with 202 Accepted. ApiBaseException goes through
 * CreateError, which builds the body with its code, nested inner errors and model state, and
 * through CreateStatusCode, which picks the status. An HttpResponseException returns its own
 * response, and any other exception gets its message plus a fixed code chosen by type.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Http
{
	[ServiceRegistration(typeof(IErrorResultCreator))]
	public class ErrorResultCreator : IErrorResultCreator
	{
		private const string FieldNameCode = "code";
		private const string FieldNameInnerError = "innererror";
		private const string FieldNameModelState = "modelstate";

		public HttpResponseMessage CreateErrorFor(Exception source, HttpRequestMessage request)
		{
			if ((object)source == null)
				throw new ArgumentNullException("source");
			if ((object)request == null)
				throw new ArgumentNullException("request");

			// Checked before every other case, so an overrun of the synchronous time limit reaches
			// the client as 202 Accepted with AyncOperationExecutionId as the body, not as an
			// error.
			var syncExecutionLimitExceededException = source as SyncExecutionLimitExceededException;
			if ((object)syncExecutionLimitExceededException != null)
			{
				return request.CreateResponse(
					HttpStatusCode.Accepted,
					syncExecutionLimitExceededException.AyncOperationExecutionId);
			}

			HttpError error;
			HttpStatusCode statusCode;
			var apiException = source as ApiBaseException;
			if (apiException != null)
			{
				error = CreateError(apiException);
				statusCode = CreateStatusCode(apiException);
			}
			else
			{
				// Reached only for exceptions that are not ApiBaseException; the response the
				// exception already carries is returned unchanged, not wrapped in an HttpError.
				var httpResponseException = source as HttpResponseException;
				if ((object)httpResponseException != null)
					return httpResponseException.Response;

				error = new HttpError(source.Message);
				// Branches are tried in order and the first match sets both status and code; for
				// example, a RsaKeyWasUpdatedException yields 400 with code 'invalidRequest'.
				if ((object)source is ArgumentNullException
					|| (object)source is RsaKeyWasUpdatedException)
				{
					statusCode = HttpStatusCode.BadRequest;
					error.Add(FieldNameCode, "invalidRequest");
				}
				else if ((object)source is ServiceUnavailableException
					|| (object)source is SelectNearestServiceException)
				{
					statusCode = HttpStatusCode.ServiceUnavailable;
					error.Add(FieldNameCode, "serviceUnavailable");
				}
				else if ((object)source is UnauthorizedAccessException)
				{
					statusCode = HttpStatusCode.Forbidden;
					error.Add(FieldNameCode, "accessDenied");
				}
				else
				{
					error.Add(FieldNameCode, "generalException");

					// Every exception reaching here gets code 'generalException'. A
					// WebApiException then supplies its own status plus Details and
					// AdditionalData. Otherwise the status is 440 for LogonFailureException or 500
					// for anything else, and Details carries the inner exception's message when
					// one exists.
					var webApiException = source as WebApiException;
					if (webApiException != null)
					{
						statusCode = webApiException.Status;
						error.Add("Details", webApiException.Details);
						error.Add("AdditionalData", webApiException.AdditionalData);
					}
					else
					{
						if ((object)source is LogonFailureException)
						{
							// HttpStatusCode.LoginTimeout;
							// https://msdn.microsoft.com/en-us/library/dn598061.aspx
							statusCode = (HttpStatusCode)440;
						}
						else
						{
							statusCode = HttpStatusCode.InternalServerError;
						}
						if (source.InnerException != null)
							error.Add("Details", source.InnerException.Message);
					}
				}
			}

			return request.CreateErrorResponse(statusCode, error);
		}

		private static HttpError CreateError(ApiBaseException exception)
		{
			var result = new HttpError(exception.Message);
			result.Add(FieldNameCode, exception.Code);

			exception.AddSpecificErrorCodes(result);

			if (exception.InnerException != null)
			{
				HttpError innerError = null;

				// An inner ApiBaseException is rendered recursively, so A wrapping B wrapping C
				// nests as innererror inside innererror. An inner ServiceUnavailableException gets
				// code 'serviceUnavailable', and any other inner exception is left out of the
				// body.
				if (exception.InnerException is ApiBaseException)
				{
					innerError = CreateError((ApiBaseException)exception.InnerException);
				}
				if (exception.InnerException is ServiceUnavailableException)
				{
					var error = new HttpError(exception.InnerException.Message);
					error.Add(FieldNameCode, "serviceUnavailable");

					innerError = error;
				}

				if (innerError != null)
					result.Add(FieldNameInnerError, innerError);
			}

			// Model state is attached only for InvalidRequestException and only when it is
			// present, which gives clients the per-field validation errors.
			var invalidRequestException = exception as InvalidRequestException;
			if (invalidRequestException != null && (object)invalidRequestException.ModelState != null)
				result.Add(FieldNameModelState, invalidRequestException.ModelState);

			return result;
		}

		private static HttpStatusCode CreateStatusCode(ApiBaseException exception)
		{
			// Types are tested in order and the first match wins; anything unmatched maps to 500.
			if ((object)exception is ItemNotFoundException)
				return HttpStatusCode.NotFound;
			if ((object)exception is InappropriateDirectoryObjectException
				|| (object)exception is InvalidRequestException)
			{
				return HttpStatusCode.BadRequest;
			}
			if ((object)exception is ActionNotAllowedException
				|| (object)exception is DataMissingException
				|| (object)exception is ApprovalRequestNotAllowedException)
			{
				return HttpStatusCode.MethodNotAllowed;
			}
			if ((object)exception is ApiAuthBaseException
				|| (object)exception is AuthRequiredException)
			{
				return HttpStatusCode.Forbidden;
			}
			if ((object)exception is AuthTicketInvalidOrExpiredException)
				// HttpStatusCode.LoginTimeout;
				// https://msdn.microsoft.com/en-us/library/dn598061.aspx
				return (HttpStatusCode)440;
			if ((object)exception is ActivityLimitReachedException)
				// https://tools.ietf.org/html/rfc6585#section-4
				return (HttpStatusCode)429; // Too many requests

			return HttpStatusCode.InternalServerError;
		}
	}
}
