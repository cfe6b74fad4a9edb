/*
 * Delegating handler that fills the per-request HttpRequestState before the rest of the pipeline
 * runs. SendAsync resolves the state, reads the Adm-Wait header, requires an HttpContext, records
 * the client host and the Adm-Time-Zone header, and awaits the user principal. It then calls the
 * inner handler and stamps the response with a server version hash. An exception anywhere on this
 * path, including one from inner handlers, becomes an error response through IErrorResultCreator
 * instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Core.Http
{
	[ServiceRegistration]
	public class InitRequestStateMessageHandler : DelegatingHandler
	{
		private readonly ILogger logger;
		private readonly IHttpRequestScopeServiceProvider<HttpRequestState> stateProvider;
		private readonly IWebServerVersion webServerVersion;
		private readonly IUserPrincipalFactory userPrincipalFactory;
		private readonly IErrorResultCreator errorResultCreator;

		public InitRequestStateMessageHandler(
			ILogger logger,
			IHttpRequestScopeServiceProvider<HttpRequestState> stateProvider,
			IWebServerVersion webServerVersion,
			IUserPrincipalFactory userPrincipalFactory,
			IErrorResultCreator errorResultCreator)
		{
			if ((object)logger == null)
				throw new ArgumentNullException("logger");
			if ((object)stateProvider == null)
				throw new ArgumentNullException("stateProvider");
			if ((object)webServerVersion == null)
				throw new ArgumentNullException("webServerVersion");
			if ((object)userPrincipalFactory == null)
				throw new ArgumentNullException("userPrincipalFactory");
			if ((object)errorResultCreator == null)
				throw new ArgumentNullException("errorResultCreator");

			this.logger = logger;
			this.stateProvider = stateProvider;
			this.webServerVersion = webServerVersion;
			this.userPrincipalFactory = userPrincipalFactory;
			this.errorResultCreator = errorResultCreator;
		}

		protected override async Task<HttpResponseMessage> SendAsync(
			HttpRequestMessage request,
			CancellationToken cancellationToken)
		{
			if ((object)request == null)
				throw new ArgumentNullException("request");

			HttpResponseMessage result;
			try
			{
				var state = stateProvider.GetService(request);
				// Runs before the HttpContext check, so the limit is set even for a request that
				// is then answered with the missing-context error.
				InitSyncExecutionLimit(request, state);

				var httpContext = request.GetHttpContext();
				// Without a context the client host cannot be read, so the request stops here with
				// 500 and the inner handlers never run.
				if ((object)httpContext == null)
				{
					result = request.CreateErrorResponse(
						HttpStatusCode.InternalServerError, Strings.HttpContextNotInitialized);
				}
				else
				{
					InitUserHost(httpContext, state);
					InitTimeZoneInfo(request, state);

					// The principal is created only after host and time zone are stored, because
					// the factory receives the same state object.
					await InitUserPrincipal(request, state);

					result = await base.SendAsync(request, cancellationToken);
					// Only responses from the inner pipeline get this header; error responses
					// built in this method lack it.
					result.Headers.Add(
						"Adm-WebServerVersionHash",
						webServerVersion.GetHash());
				}
			}
			catch (Exception exception)
			{
				// Also catches failures from inner handlers and controllers, so those reach the
				// client in the same error format.
				result = errorResultCreator.CreateErrorFor(exception, request);
			}

			return result;
		}

		protected virtual Task PreProcessAsync(
			HttpRequestMessage request,
			HttpRequestState state,
			CancellationToken cancellationToken)
		{
			if ((object)request == null)
				throw new ArgumentNullException("request");
			if ((object)state == null)
				throw new ArgumentNullException("state");

			return Task.FromResult(false);
		}

		private async Task InitUserPrincipal(
			HttpRequestMessage request,
			HttpRequestState state)
		{
			state.Principal = await userPrincipalFactory.CreatePrincipalAsync(request, state);
		}

		private void InitSyncExecutionLimit(
			HttpRequestMessage request,
			HttpRequestState state)
		{
			const string waitHeader = "Adm-Wait";

			IEnumerable<string> headerValues;
			// Only the first header value is used, and an empty value leaves the limit unset.
			// Parsing uses the invariant culture and allows surrounding whitespace, so ' 30 '
			// parses to 30, while '30.5' or '1e3' throws, is traced, and leaves the limit unset.
			if (request.Headers.TryGetValues(waitHeader, out headerValues))
			{
				var value = headerValues.FirstOrDefault();
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						var milliseconds = int.Parse(
							value,
							System.Globalization.NumberStyles.AllowLeadingWhite
							| System.Globalization.NumberStyles.AllowTrailingWhite,
							System.Globalization.CultureInfo.InvariantCulture);
						state.SyncExecutionLimit = TimeSpan.FromSeconds(milliseconds);
					}
					catch (Exception exception)
					{
						logger.Trace(
							"Invalid HTTP header '{0}' is specified. {1}", waitHeader, exception.Message);
					}
				}
			}
		}

		private static void InitUserHost(System.Web.HttpContextBase httpContext, HttpRequestState state)
		{
			state.UserHost = ClientUserHostInfo.Create(httpContext.Request);
		}

		private void InitTimeZoneInfo(System.Net.Http.HttpRequestMessage request, HttpRequestState state)
		{
			IEnumerable<string> values;
			// The header holds a JSON object that is deserialized into ClientTimeZoneInfo; a
			// missing or empty header leaves the state's time zone untouched.
			if (request.Headers.TryGetValues("Adm-Time-Zone", out values))
			{
				var headerValue = values.FirstOrDefault();
				if (string.IsNullOrEmpty(headerValue))
					return;

				try
				{
					var serializer = JsonSerializer.Create();
					using (System.IO.TextReader reader = new System.IO.StringReader(headerValue))
						state.TimeZoneInfo = (ClientTimeZoneInfo)
							serializer.Deserialize(reader, typeof(ClientTimeZoneInfo));
				}
				catch (JsonException exception)
				{
					logger.Warning(
						"Failed to parse value of {0}. {1}", "Adm-Time-Zone", exception);
				}
			}
		}
	}
}
