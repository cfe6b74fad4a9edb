using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Core.Http;

/// <summary>
/// The middleware that logs an every request via the trace logger.
/// </summary>
/// <remarks>
/// This middleware should be added as early as possible.
/// </remarks>
public class LogRequestMiddleware
{
	private readonly RequestDelegate next;
	private readonly ILogger logger;

	/// <summary>
	/// Initializes a new instance of the <see cref="LogRequestMiddleware"/> class.
	/// </summary>
	/// <param name="next">A function that will be invoked after this middleware has completed the processing.</param>
	/// <param name="logger">The application logger.</param>
	public LogRequestMiddleware(RequestDelegate next, ILogger logger)
	{
		next.ThrowIfNull();
		logger.ThrowIfNull();

		this.next = next;
		this.logger = logger;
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

		// A null tracer means trace logging is off, so no timing or scope is created.
		var tracer = this.CreateTracer(context);
		try
		{
			await next(context);
		}
		finally
		{
			// Runs in finally, so requests that throw are still logged with their elapsed time.
			tracer?.Dispose();
		}
	}

	private RequestTracer? CreateTracer(HttpContext context)
	{
		if (!logger.IsTraceEnabled)
		{
			return null;
		}

		return new RequestTracer(this, context);
	}

	private sealed class RequestTracer : IDisposable
	{
		private readonly LogRequestMiddleware owner;
		private readonly HttpContext context;
		private readonly IDisposable? nestedScope;
		private readonly Stopwatch stopwatch;

		public RequestTracer(LogRequestMiddleware owner, HttpContext context)
		{
			this.owner = owner;
			this.context = context;

			var requestId = this.context.TraceIdentifier;

			this.owner.logger.Trace(
				LogStrings.BeginWebApiRequestTemplate,
				this.context.Request.Method,
				this.context.Request.PathBase.Add(this.context.Request.Path),
				requestId);

			// Log entries written during the request are grouped under its trace identifier until
			// Dispose.
			this.nestedScope = this.owner.logger.BeginNestedScope(requestId);

			this.stopwatch = new Stopwatch();
			this.stopwatch.Start();
		}

		public void Dispose()
		{
			// The scope is closed before the end entry is logged, so that entry is written outside
			// the request scope.
			this.nestedScope?.Dispose();
			this.stopwatch.Stop();
			this.LogResponse();
		}

		private void LogResponse()
		{
			// Any status outside 200-299 counts as failure, including 3xx redirects and the 202
			// used for async operations.
			var messageTemplate = IsSuccessStatusCode(this.context.Response)
				? LogStrings.EndWebApiRequestTemplate
				: LogStrings.ErrorProcessWebApiRequestTemplate;

			var requestId = this.context.TraceIdentifier;
			this.owner.logger.Trace(messageTemplate, requestId, this.stopwatch.Elapsed);
		}

		private static bool IsSuccessStatusCode(HttpResponse response)
		{
			return response.StatusCode >= StatusCodes.Status200OK && response.StatusCode < StatusCodes.Status300MultipleChoices;
		}
	}
}
