using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Http;

/// <summary>
/// Defines extension methods for the <see cref="HttpContext"/> class.
/// </summary>
public static class HttpContextExtensions
{
	/// <summary>
	/// The specified endpoint decorated with the <see cref="IApiBehaviorMetadata"/>.
	/// </summary>
	/// <param name="context">The instance of HttpContext.</param>
	/// <returns><c>True</c> if API endpoint; otherwise, <c>false</c>.</returns>
	/// <exception cref="ArgumentNullException"><paramref name="context"/> is <c>null</c>.</exception>
	public static bool IsApiEndpoint(this HttpContext context)
	{
		context.ThrowIfNull();
		// Matches only routed endpoints with API behavior metadata; with no endpoint selected yet,
		// the result is false.
		return context.GetEndpoint()?.Metadata.GetMetadata<IApiBehaviorMetadata>() != null;
	}
}
