using System;
using System.Globalization;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using LogStrings = Daldalio.Adaxes.Web.Core.Utils.LogStrings;

namespace Daldalio.Adaxes.Web.Core.Http;

/// <summary>
/// The middleware that processes <see cref="HttpRequestState"/> values set by HTTP headers.
/// </summary>
public class InitRequestStateMiddleware
{
	private readonly RequestDelegate next;
	private readonly ILogger logger;
	private readonly IWebServerVersion webServerVersion;

	/// <summary>
	/// Initializes a new instance of the <see cref="InitRequestStateMiddleware"/> class.
	/// </summary>
	/// <param name="next">A function that will be invoked after this middleware has completed the processing.</param>
	/// <param name="logger">The application logger.</param>
	/// <param name="webServerVersion">An object that represents web server version.</param>
	public InitRequestStateMiddleware(RequestDelegate next, ILogger logger, IWebServerVersion webServerVersion)
	{
		this.next = next;
		this.logger = logger;
		this.webServerVersion = webServerVersion;
	}

	/// <summary>
	/// Processes the current HTTP request and then calls the next middleware to continue processing in the server's middleware chain.
	/// </summary>
	/// <param name="context">An instance of HttpContext.</param>
	/// <returns>The task object representing the asynchronous operation.</returns>
	/// <exception cref="ArgumentNullException"><paramref name="context"/> is <c>null</c>.</exception>
	public async Task InvokeAsync(HttpContext context)
	{
		context.ThrowIfNull();

		// GetService returns null when the type is not registered; the Init methods then throw on
		// first use.
		var state = context.RequestServices.GetService<HttpRequestState>();

		// All state is filled before next is called, so later middleware and controllers see it.
		InitSyncExecutionLimit(context.Request, state);
		InitUserHost(context, state);
		InitTimeZoneInfo(context.Request, state);

		// Add web server version as a response header.
		context.Response.OnStarting(() =>
		{
			context.Response.Headers["Adm-WebServerVersionHash"] = webServerVersion.GetHash();
			return Task.CompletedTask;
		});

		await next(context);
	}

	private void InitSyncExecutionLimit(HttpRequest request, HttpRequestState state)
	{
		if (request.Headers.TryGetValue("Adm-Wait", out var limitValues))
		{
			var value = limitValues.FirstOrDefault();
			if (!string.IsNullOrEmpty(value))
			{
				try
				{
					// Whitespace around the number is allowed, but a sign, decimal or overflow
					// throws; for example "Adm-Wait: 30" gives a 30-second limit.
					var seconds = int.Parse(value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture);
					state.SyncExecutionLimit = TimeSpan.FromSeconds(seconds);
				}
				catch (Exception ex)
				{
					logger.Trace(LogStrings.InvalidHttpHeaderSpecifiedTemplate, "Adm-Wait", ex.Message);
				}
			}
		}
	}

	private static void InitUserHost(HttpContext httpContext, HttpRequestState state)
	{
		state.UserHost = ClientUserHostInfo.Create(httpContext);
	}

	private void InitTimeZoneInfo(HttpRequest request, HttpRequestState state)
	{
		if (request.Headers.TryGetValue("Adm-Time-Zone", out var timeZoneValues))
		{
			var value = timeZoneValues.FirstOrDefault();
			// Only the first header value is read; an empty value leaves TimeZoneInfo unset.
			if (string.IsNullOrEmpty(value))
			{
				return;
			}

			try
			{
				state.TimeZoneInfo = JsonSerializationHelper.Deserialize<ClientTimeZoneInfo>(value);
			}
			catch (JsonException ex)
			{
				// bad format of the incoming header
				logger.Warning(10012, "Adm-Time-Zone", ex);
			}
		}
	}
}
