using System.Net.Http.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Errors.Dto;
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Core.Http;

/// <summary>
/// Represents the objects that contain safety information about an exception.
/// </summary>
public class ErrorResult
{
	/// <summary>
	/// Gets or sets the specific HTTP Status code.
	/// </summary>
	public int StatusCode { get; set; }

	/// <summary>
	/// Gets or sets the optional object with additional information about an error.
	/// This object will be serialized according the rules of the <see cref="ApiBehaviorOptions"/>.
	/// </summary>
	/// <example>
	/// Warning! Do not include sensitive information in this object.
	/// Send an extended error message <see cref="ErrorDto"/> about the exception that occurred via method
	/// <see cref="ExceptionExtensions.ToErrorResult"/>.
	/// </example>
	public object? Data { get; set; }

	/// <summary>
	/// Serializes the content of an object into an <see cref="IActionResult"/>.
	/// </summary>
	/// <returns>The result of serialization and its specific Status Code.</returns>
	public IActionResult ToActionResult()
	{
		// The status code travels with the JSON body, so non-error codes such as 202 work here
		// too.
		return new JsonResult(Data) { StatusCode = StatusCode };
	}

	/// <summary>
	/// Serializes the content of an object to the response body.
	/// </summary>
	/// <param name="response">Instance of the <see cref="HttpResponse"/> object to which this method is added.</param>
	/// <returns>The task object representing the asynchronous operation.</returns>
	/// <exception cref="ArgumentNullException"><paramref name="response"/> is null.</exception>
	public Task WriteToAsync(HttpResponse response)
	{
		response.ThrowIfNull();

		// The status must be set before the body is written, because headers are sent once writing
		// starts.
		response.StatusCode = StatusCode;
		return response.WriteAsJsonAsync(Data);
	}
}
