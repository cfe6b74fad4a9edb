/*
 * Acquires Microsoft identity platform access tokens through MSAL for two kinds of tenant
 * credential: an app id with a client secret (client credentials flow) and a username with a
 * password (username/password flow). A single process-wide instance keeps the MSAL client
 * applications it has built in two case-insensitive dictionaries, so later calls with the same key
 * reuse an application and its token cache. Every read of a cached application renews its access
 * time, and a timer created in the constructor runs CleanupCache to drop entries idle longer than
 * ten minutes. Failures are turned into M365Exception with an error code, and the instance
 * disposes its timer when the service shutdown event fires.
 */
using Microsoft.Graph;
using Microsoft.Identity.Client;
using Microsoft.Kiota.Abstractions.Authentication;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure.Extensions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
	internal sealed class AzureADAuthClient : IAzureADAuthClient, IDisposable
	{
		/// <summary>
		/// Serves both as the interval handed to the timer and as the idle lifetime that
		/// CleanupCache compares against each entry's last access time.
		/// </summary>
		private static readonly TimeSpan cleanupInterval = TimeSpan
			.FromMinutes(10);

		private static AzureADAuthClient instance;
		private static readonly object instanceSyncRoot = new object();

		/// <summary>
		/// Holds client-secret applications keyed by BuildCacheKey(authUrl, credential); each
		/// dictionary is locked on itself for every read, write and sweep.
		/// </summary>
		private readonly Dictionary<string, CacheItem<IConfidentialClientApplication>> confidentialApps;
		private readonly Dictionary<string, CacheItem<IPublicClientApplication>> publicApps;
		private readonly IDisposable timer;

		private AzureADAuthClient(ITimerFactory timerFactory)
		{
			Debug.Assert(timerFactory != null);

			confidentialApps = new Dictionary<string, CacheItem<IConfidentialClientApplication>>(
				StringComparer.OrdinalIgnoreCase);

			publicApps = new Dictionary<string, CacheItem<IPublicClientApplication>>(
				StringComparer.OrdinalIgnoreCase);

			timer = timerFactory.Create(this.CleanupCache, cleanupInterval, false);
		}

		/// <summary>
		/// The credential-type dispatch is not async, so an unsupported credential throws
		/// NotSupportedException synchronously here rather than through the returned task.
		/// </summary>
		public Task<AuthenticationResult> AcquireTokenAsync(string authUrl,
			M365TenantCredential credential, string resource, AzureADAuthOptions options,
			CancellationToken cancellationToken)
		{
			return AcquireTokenAsyncCore(authUrl, credential, resource, options);
		}

		public AuthenticationResult AcquireToken(string authUrl,
			M365TenantCredential credential, string resource, AzureADAuthOptions options)
		{
			// Blocks on the task; task.Result wraps failures in AggregateException, so the first
			// inner exception (normally an M365Exception) is rethrown for callers.
			var task = AcquireTokenAsyncCore(authUrl, credential, resource, options);
			try
			{
				return task.Result;
			}
			catch(AggregateException ae)
			{
				if(ae.InnerExceptions.Count > 0)
					throw ae.InnerExceptions[0];
				throw;
			}
		}

		public void Dispose()
		{
			timer.Dispose();
		}

		public static AzureADAuthClient Instance
		{
			get
			{
				// Double-checked locking: the barrier makes the constructor's writes visible
				// before the reference is published, and the shutdown handler is subscribed only
				// once, when the instance is created.
				if(instance == null)
				{
					lock(instanceSyncRoot)
					{
						if(instance == null)
						{
							var tmp = new AzureADAuthClient(new TimerFactory());
							Thread.MemoryBarrier();
							instance = tmp;
							Initializer.ServiceShutDown += Initializer_ServiceShutDown;
						}
					}
				}
				return instance;
			}
		}

		private Task<AuthenticationResult> AcquireTokenAsyncCore(string authUrl,
			M365TenantCredential credential, string resource, AzureADAuthOptions options)
		{
			// Dispatches on the runtime type; the client-secret type is tested first, and any
			// other credential type is rejected.
			if(credential is M365AppSecretTenantCredential)
			{
				return AcquireTokenAsyncCore(authUrl,
					(M365AppSecretTenantCredential) credential, resource, options);
			}
			if(credential is M365UsernamePwdTenantCredential)
			{
				return AcquireTokenAsyncCore(authUrl,
					(M365UsernamePwdTenantCredential) credential, resource, options);
			}
			throw new NotSupportedException();
		}

		private async Task<AuthenticationResult> AcquireTokenAsyncCore(string authUrl,
			M365AppSecretTenantCredential credential, string resource,
			AzureADAuthOptions options)
		{
			// Plain concatenation, e.g. authUrl "A", tenant "T", app "P" gives the key "ATP".
			var cacheKey = BuildCacheKey(authUrl, credential);
			CacheItem<IConfidentialClientApplication> item;
			var scopes = CreateScopes(resource);
			bool resetCache = (options & AzureADAuthOptions.ResetCache) != 0;
			bool renewToken = (options & AzureADAuthOptions.RenewToken) != 0;
			// Removing the entry first makes the lookup miss, so a new application with an empty
			// token cache is built.
			if(resetCache)
			{
				lock(confidentialApps)
				{
					confidentialApps.Remove(cacheKey);
				}
			}
			lock(confidentialApps)
			{
				confidentialApps.TryGetValue(cacheKey, out item);
			}
			IConfidentialClientApplication app;
			// A cached application returns its cached token unless RenewToken forces a refresh;
			// errors are wrapped without a credential, so no MFA message can arise here.
			if(item != null)
			{
				try
				{
					return await item.Application
						.AcquireTokenForClient(scopes)
						.WithForceRefresh(renewToken)
						.ExecuteAsync();
				}
				catch(Exception ex)
				{
					throw CreateM365Exception(ex, null);
				}
			}
			AuthenticationResult result;
			try
			{
				// The true argument enables authority validation; the secret is converted to a
				// plain string for MSAL.
				app = ConfidentialClientApplicationBuilder
					.Create(credential.AppId)
					.WithAuthority(authUrl, credential.TenantId, true)
					.WithClientSecret(Adsi.Utils.AdsiConvert
						.ConvertToString(credential.GetSecret()))
					.Build();

				result = await app
					.AcquireTokenForClient(scopes)
					.ExecuteAsync();
			}
			catch(Exception ex)
			{
				throw CreateM365Exception(ex, null);
			}
			// The application is cached only after a token was obtained; concurrent misses may
			// each build one, and the last write wins.
			lock(confidentialApps)
			{
				// ReSharper disable once AssignNullToNotNullAttribute
				confidentialApps[cacheKey] = new CacheItem<IConfidentialClientApplication>(app);
			}
			return result;
		}

		private static string BuildCacheKey(string authUrl,
			M365AppSecretTenantCredential credential)
		{
			return authUrl + credential.TenantId + credential.AppId;
		}

		private async Task<AuthenticationResult> AcquireTokenAsyncCore(string authUrl,
			M365UsernamePwdTenantCredential credential, string resource,
			AzureADAuthOptions options)
		{
			// Without an AppId the configured Graph API app id is used, and that chosen id becomes
			// part of the cache key.
			var clientId = credential.AppId ?? M365ConfigurationSettings.Instance.GraphApiAppId;
			var cacheKey = BuildCacheKey(clientId, authUrl, credential);
			var scopes = CreateScopes(resource);
			bool resetCache = (options & AzureADAuthOptions.ResetCache) != 0;
			bool renewToken = (options & AzureADAuthOptions.RenewToken) != 0;
			if(resetCache)
			{
				lock(publicApps)
				{
					publicApps.Remove(cacheKey);
				}
			}
			CacheItem<IPublicClientApplication> cacheItem;
			lock(publicApps)
			{
				publicApps.TryGetValue(cacheKey, out cacheItem);
			}

			if(cacheItem != null)
			{
				// Finds the cached MSAL account whose username matches the credential, ignoring
				// case.
				var accounts = await cacheItem.Application.GetAccountsAsync();
				IAccount account = null;
				foreach(var a in accounts)
				{
					if(StringComparer.OrdinalIgnoreCase.Equals(credential.Username, a.Username))
					{
						account = a;
						break;
					}
				}
				if(account != null)
				{
					try
					{
						var authenticationResult = await cacheItem.Application
							.AcquireTokenSilent(scopes, account)
							.WithForceRefresh(renewToken)
							.ExecuteAsync();

						return authenticationResult;
					}
					catch(MsalUiRequiredException)
					{
					}
				}
			}

			IPublicClientApplication app;
			AuthenticationResult result;
			try
			{
				// Reached on a cache miss, when no matching account exists or after silent
				// failure; the new application then replaces any cached one for this key.
				app = PublicClientApplicationBuilder
					.Create(clientId)
					.WithAuthority(authUrl, credential.ExtractTenantId(), true)
					.Build();

				result = await app
					.AcquireTokenByUsernamePassword(scopes, credential.Username,
						credential.GetPassword())
					.ExecuteAsync();
			}
			catch(Exception ex)
			{
				// The credential is passed so an MFA-related failure can name the user.
				throw CreateM365Exception(ex, credential);
			}
			lock(publicApps)
			{
				// ReSharper disable once AssignNullToNotNullAttribute
				publicApps[cacheKey] = new CacheItem<IPublicClientApplication>(app);
			}
			return result;
		}

		private static string BuildCacheKey(string clientId, string authUrl,
			M365UsernamePwdTenantCredential credential)
		{
			return clientId + authUrl + credential.Username;
		}

		/// <summary>
		/// Keys are collected before removal because removing from a Dictionary while enumerating
		/// it throws. An entry last used 11 minutes ago gives access + 10 minutes one minute in the
		/// past, so it is removed. Exceptions are swallowed so the timer callback never throws.
		/// </summary>
		private void CleanupCache()
		{
			try
			{
				lock(confidentialApps)
				{
					var expiredApps = new List<string>();
					foreach(var item in confidentialApps)
					{
						if(item.Value.LastAccessTime.Add(cleanupInterval) < DateTime.Now)
						{
							expiredApps.Add(item.Key);
						}
					}
					foreach(var expiredApp in expiredApps)
					{
						confidentialApps.Remove(expiredApp);
					}
				}
				lock(publicApps)
				{
					var expiredApps = new List<string>();
					foreach(var item in publicApps)
					{
						if(item.Value.LastAccessTime.Add(cleanupInterval) < DateTime.Now)
						{
							expiredApps.Add(item.Key);
						}
					}
					foreach(var expiredApp in expiredApps)
					{
						publicApps.Remove(expiredApp);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Maps failures: an HttpRequestException yields the message of an inner WebException if
		/// present, else its own; an MsalServiceException is converted to a COM exception, with
		/// "invalid_resource" giving InvalidResource, and HRESULT FromWin32(8232) with a username
		/// credential giving the localized MFA template; all other cases give General.
		/// </summary>
		public static M365Exception CreateM365Exception(Exception exception,
			M365UsernamePwdTenantCredential credential)
		{
			if(exception is System.Net.Http.HttpRequestException)
			{
				var inner = exception.InnerException;
				if(inner is System.Net.WebException)
				{
					return new M365Exception(inner.Message, M365ErrorCode.General);
				}
				return new M365Exception(exception.Message, M365ErrorCode.General);
			}
			if(exception is MsalServiceException adfsEx)
			{
				var comEx = adfsEx.ToComException();

				if(adfsEx.ErrorCode == "invalid_resource")
				{
					return new M365Exception(comEx.Message, M365ErrorCode.InvalidResource);
				}

				if(credential != null && comEx.HResult ==
					ComHresult.FromWin32(8232))
				{
					return new M365Exception(string.Format(CultureInfo.CurrentCulture,
						Microsoft365Strings.ErrorUseAccountWithMfaTemplate,
						(object) credential.Username), M365ErrorCode.General);
				}

				return new M365Exception(comEx.Message, M365ErrorCode.General);
			}
			return new M365Exception(exception.Message, M365ErrorCode.General);
		}

		/// <summary>
		/// Builds the single ".default" scope: "res" and "res/" both become "res/.default".
		/// </summary>
		private static string[] CreateScopes(string resource)
		{
			if(!resource.EndsWith("/", StringComparison.Ordinal))
				resource += "/";
			resource += ".default";
			return new [] {resource};
		}

		/// <summary>
		/// The handler is subscribed only after the instance exists, so Instance here returns it
		/// rather than creating another.
		/// </summary>
		private static void Initializer_ServiceShutDown(object sender, EventArgs e)
		{
			Instance.Dispose();
		}

		/// <summary>
		/// The access time is stored as a file-time long and read and written through Interlocked,
		/// so the cleanup thread always sees a whole 64-bit value while request threads update it.
		/// </summary>
		private class CacheItem<T> where T : IClientApplicationBase
		{
			private readonly T application;
			private long lastAccessTime;

			public CacheItem(T application)
			{
				this.application = application;
				LastAccessTime = DateTime.Now;
			}

			public T Application
			{
				get
				{
					// Reading the application counts as use and keeps the entry from expiring.
					LastAccessTime = DateTime.Now;
					return application;
				}
			}

			public DateTime LastAccessTime
			{
				get { return DateTime.FromFileTime(System.Threading.Interlocked.Read(ref lastAccessTime)); }
				private set
				{
					var val = value.ToFileTime();
					System.Threading.Interlocked.Exchange(ref lastAccessTime, val);
				}
			}
		}
	}
}
