using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Errors.Dto;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System.Net;
using System.Runtime.InteropServices;
using SelectNearestServiceException = Daldalio.Adaxes.Adsi.Exceptions.SelectNearestServiceException;

namespace Daldalio.Adaxes.Web.Core.Http;

/// <summary>
/// Defines extension methods for the <see cref="Exception"/> class.
/// </summary>
public static class ExceptionExtensions
{
	/// <summary>
	/// The access-denied HRESULT; unchecked is needed because the hex literal exceeds int.MaxValue.
	/// </summary>
	private const int AccessDeniedHResult = unchecked((int)0x80070005);

	/// <summary>
	/// Converts the exception to an <see cref="ErrorResult"/> containing a safety error message.
	/// </summary>
	/// <param name="source">The exception to convert.</param>
	/// <returns>
	/// The result containing <see cref="ErrorDto"/> and its corresponding Http Status code.<br />
	/// The specific Http Status code is specified for only some exceptions
	/// (<see cref="ItemNotFoundException"/>, <see cref="InappropriateDirectoryObjectException"/>),
	/// all others have <see cref="HttpStatusCode.InternalServerError">InternalServerError</see> as it is default.
	/// </returns>
	/// <exception cref="ArgumentNullException"><paramref name="source"/> is <c>null</c>.</exception>
	public static ErrorResult ToErrorResult(this Exception source)
	{
		if (source == null)
		{
			throw new ArgumentNullException(nameof(source));
		}

		// This is not a failure: a 202 reports that work continues asynchronously and hands the
		// client the operation id to poll.
		if (source is SyncExecutionLimitExceededException syncExecutionLimitExceededException)
		{
			return new ErrorResult { Data = syncExecutionLimitExceededException.AsyncOperationExecutionId, StatusCode = 202 };
		}

		var error = ToErrorDto(source, out var httpStatusCode);
		return CreateErrorResult(error, httpStatusCode);
	}

	/// <summary>
	/// Converts the exception to an <see cref="ErrorDto"/> containing a safety error message.
	/// </summary>
	/// <param name="source">The exception to convert.</param>
	/// <param name="statusCode">
	/// The specific Http Status code (<see cref="HttpStatusCode"/>) for only some exceptions
	/// (<see cref="ItemNotFoundException"/>, <see cref="InappropriateDirectoryObjectException"/>),
	/// all others have <see cref="HttpStatusCode.InternalServerError">InternalServerError</see> as it is default.
	/// </param>
	/// <returns>The error dto.</returns>
	public static ErrorDto ToErrorDto(this Exception source, out HttpStatusCode statusCode)
	{
		switch (source)
		{
			// Domain exceptions carry their own DTO and map to status codes by type; the cases
			// below apply only to other exceptions.
			case ApiBaseException apiException:
				var result = CreateError(apiException);
				statusCode = CreateStatusCode(apiException);
				return result;
			default:
				// The raw message of a non-API exception is passed to the client as-is.
				result = new ErrorDto { Message = source.Message };
				if (source is ArgumentNullException or ArgumentOutOfRangeException or RsaKeyWasUpdatedException or OverflowException)
				{
					statusCode = HttpStatusCode.BadRequest;
					result.Code = "invalidRequest";
					return result;
				}

				if (source is ServiceUnavailableException or SelectNearestServiceException or ShutdownException)
				{
					// Version incompatibility or a service that cannot be found gets no inner
					// "serviceDown" entry; other unavailability cases do.
					bool isServiceDown = source is ServiceUnavailableException sue && sue.IsVersionIncompatibleException
						|| source is SelectNearestServiceException se && se.CommonReason == SelectServiceFailureReason.NotFound;

					statusCode = HttpStatusCode.ServiceUnavailable;
					result.Code = "serviceUnavailable";
					if (!isServiceDown)
					{
						result.InnerError = new ErrorDto { Code = "serviceDown", Message = source.Message };
					}

					return result;
				}

				if (LicensingSuspendedException.IsLicensingSuspendedException(source))
				{
					statusCode = HttpStatusCode.ServiceUnavailable;
					result.Code = "serviceUnavailable";
					result.InnerError = new ErrorDto { Code = "licensingSuspended", Message = source.Message };
					return result;
				}

				// Matches COM access-denied errors by HResult so they map to 403 instead of 500.
				if (source is UnauthorizedAccessException or COMException { HResult: AccessDeniedHResult })
				{
					statusCode = HttpStatusCode.Forbidden;
					result.Code = "accessDenied";
					return result;
				}

				// WebApiException keeps the general code but supplies its own HTTP status.
				result.Code = "generalException";
				if (source is WebApiException webApiException)
				{
					statusCode = webApiException.Status;
					return result;
				}

				statusCode = HttpStatusCode.InternalServerError;
				return result;
		}
	}

	private static ErrorResult CreateErrorResult(ErrorDto error, HttpStatusCode statusCode)
	{
		return new ErrorResult { Data = error, StatusCode = (int)statusCode };
	}

	private static ErrorDto CreateError(ApiBaseException exception)
	{
		var error = exception.ToDto();
		// An inner error already set by ToDto is kept; otherwise nested API exceptions are
		// converted recursively, so the depth follows the exception chain.
		if (error.InnerError == null && exception.InnerException != null)
		{
			switch (exception.InnerException)
			{
				case ApiBaseException ex:
					error.InnerError = CreateError(ex);
					break;
				case ServiceUnavailableException serviceUnavailableException:
					error.InnerError = new ErrorDto { Message = serviceUnavailableException.Message, Code = "serviceUnavailable" };
					break;
			}
		}

		return error;
	}

	private static HttpStatusCode CreateStatusCode(ApiBaseException exception)
	{
		// Order matters only if these types derive from one another; the first matching arm wins.
		return exception switch
		{
			ItemNotFoundException => HttpStatusCode.NotFound,
			InappropriateDirectoryObjectException or InvalidRequestException => HttpStatusCode.BadRequest,
			ActionNotAllowedException or DataMissingException => HttpStatusCode.MethodNotAllowed,
			ApiAuthBaseException or AuthRequiredException or AuthTicketInvalidOrExpiredException => HttpStatusCode.Forbidden,
			ActivityLimitReachedException => HttpStatusCode.TooManyRequests,
			_ => HttpStatusCode.InternalServerError
		};
	}
}
