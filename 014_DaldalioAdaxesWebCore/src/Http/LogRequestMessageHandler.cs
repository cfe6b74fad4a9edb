/*
 * Delegating handler that traces each Web API request while trace logging is on. SendAsync wraps
 * the inner call in a RequestTracer, which logs the start, opens a nested log scope keyed by the
 * correlation ID and times the call. On dispose, the tracer closes the scope and logs the outcome,
 * with the body serialized by a lazily built shared JsonSerializer. With tracing off, no tracer is
 * created and requests pass straight through.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Core.Utils.Json;

namespace Daldalio.Adaxes.Web.Core.Http
{
	[ServiceRegistration]
	public class LogRequestMessageHandler : DelegatingHandler
	{
		private readonly ILogger logger;
		private readonly object jsonSerializerSyncRoot = new object();
		private JsonSerializer jsonSerializer;

		public LogRequestMessageHandler(ILogger logger)
		{
			if ((object)logger == null)
				throw new ArgumentNullException("logger");

			this.logger = logger;
		}

		protected override async Task<HttpResponseMessage> SendAsync(
			HttpRequestMessage request,
			System.Threading.CancellationToken cancellationToken)
		{
			if ((object)request == null)
				throw new ArgumentNullException("request");

			// The tracer is null when tracing is off, and using accepts null. If the inner call
			// throws, no response is set, so Dispose closes the scope and times the call but logs
			// no result.
			using (var tracer = CreateTracer(request))
			{
				var response = await base.SendAsync(request, cancellationToken);
				if ((object)tracer != null)
					tracer.SetResponse(response);

				return response;
			}
		}

		private JsonSerializer JsonSerializer
		{
			get
			{
				if ((object)jsonSerializer == null)
				{
					// Double-checked lazy creation: the barrier orders the serializer's
					// construction before the field store, so another thread that sees a non-null
					// field gets a fully configured serializer.
					lock (jsonSerializerSyncRoot)
					{
						if ((object)jsonSerializer == null)
						{
							var settings = new JsonSerializerSettings();
							JsonSerializerInitializer.Init(settings, null);

							var serializer = JsonSerializer.Create(settings);

							System.Threading.Thread.MemoryBarrier();
							jsonSerializer = serializer;
						}
					}
				}

				return jsonSerializer;
			}
		}

		private RequestTracer CreateTracer(HttpRequestMessage request)
		{
			if (!logger.IsTraceEnabled)
				return null;

			return new RequestTracer(this, request);
		}

		private sealed class RequestTracer : IDisposable
		{
			private readonly LogRequestMessageHandler owner;
			private readonly HttpRequestMessage request;
			private readonly IDisposable nestedScope;
			private readonly System.Diagnostics.Stopwatch stopwatch;
			private HttpResponseMessage response;

			public RequestTracer(LogRequestMessageHandler owner, HttpRequestMessage request)
			{
				this.owner = owner;
				this.request = request;

				var requestId = this.request.GetCorrelationId();
				this.owner.logger.Trace(
					"Begin Web API request ({0}: {1}, ID: {2})",
					this.request.Method, this.request.RequestUri, requestId);

				this.nestedScope = this.owner.logger.BeginNestedScope(requestId);
				this.stopwatch = new System.Diagnostics.Stopwatch();
				this.stopwatch.Start();
			}

			public void Dispose()
			{
				this.nestedScope.Dispose();

				stopwatch.Stop();

				if ((object)response != null)
					LogResponse();
			}

			public void SetResponse(HttpResponseMessage value)
			{
				response = value;
			}

			private void LogResponse()
			{
				// On success the log shows the correlation ID, elapsed time and body. On failure a
				// different format shows URL, method and body, so the argument lists differ per
				// branch.
				var requestInfo = response.IsSuccessStatusCode
					? "End Web API request. ID: {0}. Duration: {1}. Result: {2}"
					: "Failed to process the Web API request (URL: {0}, Method: {1}). {2}";

				string content;
				var objectContent = response.Content as ObjectContent;
				// ObjectContent is serialized from its value; other content is logged through
				// ToString, and missing content is logged as 'null'.
				if ((object)objectContent != null)
				{
					var writer = new System.IO.StringWriter();
					using (writer)
					{
						owner.JsonSerializer.Serialize(writer, objectContent.Value);
						content = writer.ToString();
					}
				}
				else
				{
					content = response.Content != null
						? response.Content.ToString()
						: "null";
				}

				// Caps the logged body; for example, a 750-character body is logged as its first
				// 500 characters followed by '...'.
				if (content.Length > 500)
					content = content.Substring(0, 500) + "...";
				if (response.IsSuccessStatusCode)
					owner.logger.Trace(
						requestInfo, request.GetCorrelationId(), stopwatch.Elapsed, content);
				else
					owner.logger.Trace(
						requestInfo, request.RequestUri, request.Method, content);
			}
		}
	}
}
