using System;
using System.Globalization;
using System.Net;
using System.Text;
using OtpNet;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Creates URL's that uri Google Authenticator recognizes.
	/// Uses subset of http://code.google.com/p/google-authenticator/wiki/KeyUriFormat
	/// </summary>
	public static class TotpKeyUrlBuilder
	{
		#region Constants
		private const int defaultTimeStep = 30;
		private const OtpHashMode defaultHashMethod = OtpHashMode.Sha1;
		private const int defaultPasswordSize = 6;

		private const string algorithmParameter = "algorithm";
		private const string periodParameter = "period";
		private const string digitsParameter = "digits";

		private const string baseTotpUrlFormat = $"otpauth://totp/{{0}}:{{1}}?secret={{2}}&issuer={{3}}";
		private const string parameterCreation = $"&{{0}}={{1}}";
		#endregion

		#region Public methods
		/// <summary>
		/// Returns the URL for the specified token configuration.
		/// </summary>
		/// <param name="secretKey">Secret key for generating time-based one-time passwords.</param>
		/// <param name="issuer">Issuer of key.</param>
		/// <param name="user">The user that the OTP is being generated for</param>
		/// <param name="timeStep">Step duration</param>
		/// <param name="mode">HMAC hash function to use.</param>
		/// <param name="passwordSize">Size of an OTP.</param>
		/// <returns>URL for the specified input, for example: otpauth://totp/Issuer:User?secret=&amp;issuer=</returns>
		public static string BuildTotpUrl(
			byte[] secretKey,
			string issuer,
			string user,
			int timeStep = defaultTimeStep,
			OtpHashMode mode = defaultHashMethod,
			int passwordSize = defaultPasswordSize)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(secretKey, nameof(secretKey));

			// The secret in the link must be Base32.
			string secretKeyAsString = Base32Encoding.ToString(secretKey);
			return BuildTotpUrl(secretKeyAsString, issuer, user, timeStep, mode, passwordSize);
		}

		/// <summary>
		/// Returns the URL for the specified token configuration.
		/// </summary>
		/// <param name="secretKey">Secret key for generating time-based one-time passwords.</param>
		/// <param name="issuer">Issuer of key.</param>
		/// <param name="user">The user that the OTP is being generated for</param>
		/// <param name="timeStep">Step duration</param>
		/// <param name="mode">HMAC hash function to use.</param>
		/// <param name="passwordSize">Size of an OTP.</param>
		/// <returns>URL for the specified input, for example: otpauth://totp/Issuer:User?secret=&amp;issuer=</returns>
		public static string BuildTotpUrl(string secretKey,
			string issuer,
			string user,
			int timeStep = defaultTimeStep,
			OtpHashMode mode = defaultHashMethod,
			int passwordSize = defaultPasswordSize)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(issuer, nameof(issuer));
			ExceptionHelper.ThrowIfNullOrEmpty(secretKey, nameof(secretKey));
			ExceptionHelper.ThrowIfNullOrEmpty(user, nameof(user));

			// Only 6- or 8-digit codes are accepted.
			switch (passwordSize)
			{
				case 6:
				case 8:
					break;
				default:
					throw new ArgumentException(Strings.ErrorInvalidSizeOfOneTimePassword);
			}

			StringBuilder totpUrlBuffer = new StringBuilder();
			var baseTotpUrl = BuildBaseKeyUrl(secretKey, issuer, user);
			totpUrlBuffer.Append(baseTotpUrl);

			// Parameters left at their defaults (SHA1, 30 s, 6 digits) are left out to keep the
			// URL short, and authenticator apps assume the same values when they are absent.
			if (mode != OtpHashMode.Sha1)
			{
				var algorithmName = CreateParameter(algorithmParameter, mode.ToString().ToUpperInvariant());
				totpUrlBuffer.Append(algorithmName);
			}

			if (timeStep != defaultTimeStep)
			{
				var timestep = CreateParameter(periodParameter, timeStep);
				totpUrlBuffer.Append(timestep);
			}

			if (passwordSize != defaultPasswordSize)
			{
				var passwordSizeString = CreateParameter(digitsParameter, passwordSize);
				totpUrlBuffer.Append(passwordSizeString);
			}

			return totpUrlBuffer.ToString();
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Issuer and user are URL-encoded and placed both in the label and in the issuer
		/// parameter; the secret is Base32 and needs no encoding.
		/// </summary>
		private static string BuildBaseKeyUrl(string secretKey, string issuer, string user)
		{
			string issuerEncoded = WebUtility.UrlEncode(issuer);
			string userEncoded = WebUtility.UrlEncode(user);
			return string.Format(CultureInfo.InvariantCulture, baseTotpUrlFormat, issuerEncoded, userEncoded, secretKey, issuerEncoded);
		}

		private static string CreateParameter(string name, object value)
		{
			// Invariant culture keeps numbers free of locale formatting.
			return string.Format(CultureInfo.InvariantCulture, parameterCreation, name, WebUtility.UrlEncode(value.ToString()));
		}
		#endregion
	}
}
