/*
 * Turns exceptions from MSAL and HTTP calls into M365Exception or DirectoryComException objects
 * with a localized message. Network errors keep their own text, and the unknown_user_type MSAL
 * error maps to the bad username-or-password text. Otherwise service error codes are taken from
 * the JSON response body, or from an AADSTS prefix in the message, and matched against the known
 * codes below. Unmatched cases keep the original exception message.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Net;
	using System.Net.Http;
	using System.Runtime.InteropServices;

	using Adsi;
	using Adsi.CloudServices;
	using Adsi.Exceptions;
	using Adsi.Microsoft365;
	using Resources;
	using Utils;

	using Microsoft.Identity.Client;

	using Newtonsoft.Json;

	internal static class MsGraphAuthenticationExceptionHelper
	{
		#region Fields

		private const string userNotExistServiceErrorCode = "50034";
		private const string accountIsLockedServiceErrorCode = "50053";
		private const string pwdIsExpiredServiceErrorCode = "50055";
		private const string accountIsDisabledServiceErrorCode = "50057";
		private const string strongAuthRequiredServiceErrorCode = "50076";
		private const string invalidUserNameOrPwdServiceErrorCode = "50126";
		private const string invalidAppIdServiceErrorCode = "700016";
		private const string invalidSecretServiceErrorCode = "7000215";
		private const string secretExpiredServiceErrorCode = "7000222";
		private const string invalidTenantNameErrorCode = "90002";

		private const string invalidResourceErrorCode = "invalid_resource";

		#endregion

		#region Methods

		/// <summary>
		/// Only the MSAL error code invalid_resource yields M365ErrorCode.InvalidResource;
		/// everything else is General. The credential lets the MFA message name the user.
		/// </summary>
		public static M365Exception CreateM365Exception(Exception exception, M365UsernamePwdTenantCredential credential)
		{
			var errorCode = M365ErrorCode.General;
			if (exception is MsalException msalException && msalException.ErrorCode == invalidResourceErrorCode)
			{
				errorCode = M365ErrorCode.InvalidResource;
			}

			return new M365Exception(
				GetExceptionMessage(exception, credential),
				errorCode);
		}

		/// <summary>
		/// No credential is passed, so the strong-authentication code gets no special message here.
		/// </summary>
		public static COMException CreateComException(Exception exception)
		{
			return new DirectoryComException(GetExceptionMessage(exception, null));
		}

		private static string GetExceptionMessage(Exception exception, M365UsernamePwdTenantCredential credential)
		{
			if (exception is HttpRequestException)
			{
				var exceptionInner = exception.InnerException;

				// An inner WebException carries the more specific network message, so it is
				// preferred over the wrapper's.
				if (exceptionInner != null && exceptionInner is WebException)
				{
					return exceptionInner.Message;
				}

				return exception.Message;
			}

			if (exception is MsalException msalException && msalException.ErrorCode == "unknown_user_type")
			{
				// Unfortunately, we can't explain what is exactly wrong with the user name or password, but we could guess:
				// 1. Username is incorrect
				// 2. The user appears to be a federated user.
				return Microsoft365Strings.ErrorUsernameOrPwdIncorrect;
			}

			var errorCodes = ExtractErrorCodes(exception);
			// Codes are checked in array order, and the first recognized one wins. The
			// strong-authentication case without a credential only leaves the switch, so checking
			// goes on with the next code.
			foreach (var errorCode in errorCodes)
			{
				switch (errorCode)
				{
					case invalidUserNameOrPwdServiceErrorCode:
					case userNotExistServiceErrorCode:
						return Microsoft365Strings.ErrorUsernameOrPwdIncorrect;

					case accountIsLockedServiceErrorCode:
						return Microsoft365Strings.ErrorAccountIsLocked;

					case pwdIsExpiredServiceErrorCode:
						return Microsoft365Strings.ErrorPwdExpired;

					case accountIsDisabledServiceErrorCode:
						return Microsoft365Strings.ErrorAccountIsDisabled;

					case invalidAppIdServiceErrorCode:
						return Microsoft365Strings.ErrorAppNotFound;

					case invalidSecretServiceErrorCode:
						return Microsoft365Strings.ErrorAppSecretInvalid;

					case strongAuthRequiredServiceErrorCode:
						if (credential != null)
						{
							var credentials = credential;
							return string.Format(CultureInfo.CurrentCulture, Microsoft365Strings.ErrorUseAccountWithMfaTemplate, credentials.Username);
						}

						break;
					case secretExpiredServiceErrorCode:
						return Microsoft365Strings.ErrorAppSecretExpired;

					case invalidTenantNameErrorCode:
						return Microsoft365Strings.ErrorTenantNotFound;
				}
			}

			return exception.Message;
		}

		/// <summary>
		/// Exceptions that are not MSAL service exceptions are only searched for an AADSTS code in
		/// their message, giving zero or one code.
		/// </summary>
		private static string[] ExtractErrorCodes(Exception exception)
		{
			if (exception is MsalServiceException msalException)
			{
				return ExtractErrorCodes(msalException);
			}

			var errorCode = ExtractErrorCodeFromMessage(exception);
			if (errorCode.IsNullOrEmpty())
			{
				return Array.Empty<string>();
			}

			return new[] { errorCode };
		}

		private static string[] ExtractErrorCodes(MsalServiceException exception)
		{
			// A body that parses as JSON returns its error_codes as they are, without looking at
			// the message. Malformed JSON is ignored, and the message is searched instead.
			if (!string.IsNullOrEmpty(exception.ResponseBody))
			{
				try
				{
					using (var stringReader = new StringReader(exception.ResponseBody))
					using (var reader = new JsonTextReader(stringReader))
					{
						var serializer = JsonSerializer.Create();
						var response = serializer.Deserialize<ErrorResponse>(reader);
						// A null result or missing error_codes gives an empty array, so the
						// caller's loop runs zero times.
						return response?.ErrorCodes ?? Array.Empty<string>();
					}
				}
				catch (JsonException)
				{
				}
			}

			var errorCode = ExtractErrorCodeFromMessage(exception);
			if (errorCode.IsNullOrEmpty())
			{
				return Array.Empty<string>();
			}

			return new[] { errorCode };
		}

		/// <summary>
		/// Takes the text between the first AADSTS and the next colon. Example: "AADSTS50126:
		/// Invalid..." gives prefixIndex 0, suffixIndex 11, startIndex 6 and length 5, and returns
		/// 50126. No prefix, no colon, or a colon right after the prefix returns null.
		/// </summary>
		private static string ExtractErrorCodeFromMessage(Exception exception)
		{
			var prefixIndex = exception.Message.IndexOf("AADSTS", StringComparison.Ordinal);
			if (prefixIndex < 0)
			{
				return null;
			}

			var suffixIndex = exception.Message.IndexOf(':', prefixIndex);
			if (suffixIndex < 0)
			{
				return null;
			}

			var startIndex = prefixIndex + "AADSTS".Length;
			var errorCodeLength = suffixIndex - startIndex;
			var errorCode = exception.Message.Substring(startIndex, errorCodeLength);
			if (string.IsNullOrEmpty(errorCode))
			{
				return null;
			}

			return errorCode;
		}

		#endregion

		#region ErrorResponse

		/// <summary>
		/// Newtonsoft.Json target for the token service's error body; only error_codes is mapped.
		/// </summary>
		private class ErrorResponse
		{
			private string[] errorCodes;

			#region Properties

			[JsonProperty(PropertyName = "error_codes")]
			public string[] ErrorCodes
			{
				get { return errorCodes; }
				set { errorCodes = value; }
			}

			#endregion
		}

		#endregion
	}
}
