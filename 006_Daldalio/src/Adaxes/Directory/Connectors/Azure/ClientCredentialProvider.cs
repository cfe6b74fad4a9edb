/*
 * Authenticates outgoing Microsoft Graph requests with an app-only token from MSAL's
 * client-credentials flow, set as a Bearer Authorization header. A temporarily_unavailable reply
 * from the token service makes it wait for the server's Retry-After interval and try again, with
 * at most two attempts. Any other failure is converted to a COM exception by
 * MsGraphAuthenticationExceptionHelper.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	using System;
	using System.Net.Http;
	using System.Threading.Tasks;

	using Microsoft.Graph;
	using Microsoft.Identity.Client;

	internal class ClientCredentialProvider : IAuthenticationProvider
	{
		private const int maxRetryCount = 2;

		private readonly IConfidentialClientApplication clientApplication;
		private readonly string scope;

		public ClientCredentialProvider(IConfidentialClientApplication clientApplication, string scope)
		{
			this.clientApplication = clientApplication;
			this.scope = scope;
		}

		public async Task AuthenticateRequestAsync(HttpRequestMessage request)
		{
			if (request == null)
			{
				throw new ArgumentNullException("request");
			}

			var retryCount = 0;
			bool continueRetry;

			do
			{
				try
				{
					var authResult = await clientApplication
						.AcquireTokenForClient(new[] { scope })
						.ExecuteAsync();

					// An empty token leaves the header unset, but the loop still exits.
					if (!string.IsNullOrEmpty(authResult?.AccessToken))
					{
						request.Headers.Authorization =
							new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authResult.AccessToken);
					}

					break;
				}
				// For more error handling see https://aka.ms/msal-net-client-credentials#client-credentials
				catch (MsalServiceException e) when (e.ErrorCode == ErrorCodes.TemporarilyUnavailable)
				{
					var retryAfter = GetRetryAfter(e);
					// With no usable wait time, or a Retry-After date already past, there is no
					// retry.
					if (!retryAfter.HasValue || retryAfter.Value < TimeSpan.Zero)
					{
						throw MsGraphAuthenticationExceptionHelper.CreateComException(e);
					}

					// Trace: a 5-second Retry-After on the first attempt gives retryCount 1, a
					// 5-second wait and a second attempt. A second throttled reply gives
					// retryCount 2, and the loop ends without another call.
					retryCount++;
					continueRetry = retryCount < maxRetryCount;

					if (continueRetry)
					{
						await Task.Delay(retryAfter.Value);
					}
				}
				catch (Exception e)
				{
					throw MsGraphAuthenticationExceptionHelper.CreateComException(e);
				}
			} while (continueRetry);
		}

		/// <summary>
		/// Prefers the delta form of Retry-After. A date form becomes the time left from now, which
		/// is negative once the date has passed.
		/// </summary>
		private static TimeSpan? GetRetryAfter(MsalServiceException serviceException)
		{
			var retryAfterValue = serviceException.Headers?.RetryAfter;
			if (retryAfterValue != null)
			{
				if (retryAfterValue.Delta.HasValue)
				{
					return retryAfterValue.Delta;
				}

				if (retryAfterValue.Date.HasValue)
				{
					return retryAfterValue.Date.Value.UtcDateTime.Subtract(DateTime.UtcNow);
				}
			}

			return null;
		}

		private static class ErrorCodes
		{
			public const string TemporarilyUnavailable = "temporarily_unavailable";
		}
	}
}
