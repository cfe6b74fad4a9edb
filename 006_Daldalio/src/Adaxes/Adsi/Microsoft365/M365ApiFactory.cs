/*
 * Builds beta Graph clients that authenticate with bearer tokens from the Azure AD auth client.
 * CreateApi wraps such a client in a GraphM365Api, while GetGraphClient returns the raw client;
 * both create a new AccessTokenProvider tied to the given parameters. A lazily created
 * process-wide Instance owns the GraphServiceClientFactory and disposes it at service shutdown.
 */
using System;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;

using Microsoft.Graph.Beta;
using Microsoft.Identity.Client;

using Microsoft.Kiota.Abstractions.Authentication;

using Daldalio.Adaxes.Utils.Tracing;
using System.Threading;
using System.Threading.Tasks;
using System.Security;
using System.Linq;
using System.Collections.Concurrent;

using Azure.Core;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
	internal sealed class M365ApiFactory : IM365ApiFactory, IDisposable
	{
		public M365ApiFactory(M365ConfigurationSettings settings)
		{
			// The callback yields the shared tracer only when tracing is enabled in the settings,
			// and null otherwise.
			clientFactory = new GraphServiceClientFactory(() =>
			{
				if (!settings.TraceSettings.Enabled)
				{
					return null;
				}

				return M365ApiTracerFactory.GetInstance();
			});
		}

		public IM365Api CreateApi(M365ApiParameters createParams)
		{
			var tokenProvider = new AccessTokenProvider(AzureADAuthClient.Instance, createParams);

			var authProvider = new BaseBearerTokenAuthenticationProvider(tokenProvider);
			var graphClient = clientFactory.Create(authProvider, createParams.NationalCloud);

			return new GraphM365Api(createParams, graphClient);
		}

		public void Dispose()
		{
			clientFactory.Dispose();
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public static M365ApiFactory Instance
		{
			get
			{
				// Double-checked locking: the memory barrier makes sure the instance is fully
				// built before other threads can see it, and the shutdown handler is registered
				// once, together with the instance.
				if (instance == null)
				{
					lock (instanceSyncRoot)
					{
						if (instance == null)
						{
							var newInstance = new M365ApiFactory(M365ConfigurationSettings.Instance);
							Thread.MemoryBarrier();

							instance = newInstance;
							Initializer.ServiceShutDown += (_, __) =>
							{
								newInstance.Dispose();
							};
						}
					}
				}

				return instance;
			}
		}

		internal Microsoft.Graph.Beta.GraphServiceClient GetGraphClient(M365ApiParameters createParams)
		{
			var tokenProvider = new AccessTokenProvider(AzureADAuthClient.Instance, createParams);

			var authProvider = new BaseBearerTokenAuthenticationProvider(tokenProvider);
			return clientFactory.Create(authProvider, createParams.NationalCloud);
		}

		private class AccessTokenProvider : IAccessTokenProvider
		{
			public AccessTokenProvider(IAzureADAuthClient authClient, M365ApiParameters apiParams)
			{
				this.authClient = authClient;
				this.apiParams = apiParams;

				// An empty host list sets no host restriction, so a token is requested for every
				// URI the client calls.
				allowedHostsValidator = new AllowedHostsValidator(Enumerable.Empty<string>());

				authOptions = AzureADAuthOptions.None;
				// The ResetAuthTokenCache option becomes a ResetCache flag for token acquisition.
				if ((this.apiParams.Options & CreateM365ApiOptions.ResetAuthTokenCache) != 0)
				{
					authOptions |= AzureADAuthOptions.ResetCache;
				}
			}

			#region IAccessTokenProvider

			public async Task<string> GetAuthorizationTokenAsync(Uri uri, Dictionary<string, object> additionalAuthenticationContext = default, CancellationToken cancellationToken = default)
			{
				if (!AllowedHostsValidator.IsUrlHostValid(uri))
				{
					return string.Empty;
				}

				// The options are read under a lock; after a successful acquisition the ResetCache
				// bit is cleared, so later requests use the cache again. Requests started before
				// that point may carry the bit too.
				AzureADAuthOptions authOptionsLocal;
				lock (this)
				{
					authOptionsLocal = authOptions;
				}

				AuthenticationResult result = await authClient.AcquireTokenAsync(apiParams.NationalCloud.AuthUrl,
					apiParams.Credential, apiParams.NationalCloud.GraphApiUrl, authOptionsLocal, cancellationToken).ConfigureAwait(false);
				if ((authOptionsLocal & AzureADAuthOptions.ResetCache) != 0)
				{
					lock (this)
					{
						authOptions &= ~AzureADAuthOptions.ResetCache;
					}
				}

				return result.AccessToken;
			}

			public AllowedHostsValidator AllowedHostsValidator
			{
				get { return allowedHostsValidator; }
			}

			#endregion

			private readonly IAzureADAuthClient authClient;
			private readonly M365ApiParameters apiParams;
			private readonly AllowedHostsValidator allowedHostsValidator;
			/// <summary>
			/// Changes only when the ResetCache bit is cleared, always under lock(this).
			/// </summary>
			private AzureADAuthOptions authOptions; // mutable
		}

		// Fields
		private static readonly object instanceSyncRoot = new object();
		private static M365ApiFactory instance;
		private readonly GraphServiceClientFactory clientFactory;
	}
}
