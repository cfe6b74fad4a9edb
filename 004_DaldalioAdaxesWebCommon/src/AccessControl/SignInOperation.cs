/*
 * Performs a user sign-in under brute force protection. The executor supplies security question
 * parameters when needed and calls Execute, which delegates to the authentication utilities and
 * stores the AuthOperationResult. Logon failures become ProtectableOperationFailedException with a
 * localized message, optional details and the numeric failure reason. Because the reason code is
 * kept even when a generic message hides the real cause, the executor can still exempt expired or
 * must-change passwords from the attempt counter. ProtectionKeys identify the attempt by username
 * and a hash of the password.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;
using Daldalio.Adaxes.Web.Common.AccessControl.Controllers;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

using ExecutionContext = Daldalio.Adaxes.Web.Common.Core.ExecutionContext;
using Task = System.Threading.Tasks.Task;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	/// <summary>
	/// Implements a user sign in sequence.
	/// </summary>
	public class SignInOperation : ProtectableOperation
	{
		private IAuthenticationUtils authenticationUtils;
		private SecurityQuestionParameters securityQuestionParameters;
		private RsaPublicKey signatureKey;
		private AuthOperationResult result;

		/// <summary>
		/// Initializes a new instance of the <see cref="SignInOperation"/> class.
		/// </summary>
		/// <param name="authenticationParameters">
		/// The authentication parameters.
		/// </param>
		/// <param name="bruteForceProtectionParameters">
		/// The brute force protection parameters.
		/// </param>
		/// <param name="signatureKey">
		/// The signature key.
		/// </param>
		/// <param name="executionContext">
		/// The execution context.
		/// </param>
		/// <param name="resourceProvider">
		/// The resource provider.
		/// </param>
		/// <param name="authenticationUtils">
		/// The authentication utils.
		/// </param>
		public SignInOperation(
			AuthenticationParameters authenticationParameters,
			BruteForceProtectionParameters bruteForceProtectionParameters,
			RsaPublicKey signatureKey,
			ExecutionContext executionContext,
			IResourceProvider resourceProvider,
			IAuthenticationUtils authenticationUtils)
			: base(
				authenticationParameters,
				bruteForceProtectionParameters,
				executionContext,
				resourceProvider)
		{
			if (authenticationUtils == null)
			{
				throw new ArgumentNullException("authenticationUtils");
			}

			// A signature key is mandatory only when request signing is enabled in an active
			// configuration; with no configuration the check is skipped. The localized text is
			// passed as the message, not as a parameter name.
			if (signatureKey == null && ExecutionContext.ActiveConfiguration != null && ExecutionContext.ActiveConfiguration.AdvancedParameters.RequestSigningEnabled)
			{
				throw new ArgumentNullException(Strings.ErrorSignatureKeyIsNotSpecified, innerException: null);
			}

			this.signatureKey = signatureKey;
			this.authenticationUtils = authenticationUtils;
		}

		/// <summary>
		/// Gets a list of indicators that represent the state of the action target that should be protected.
		/// </summary>
		/// <value>
		/// The protection keys.
		/// </value>
		public override IList<string> ProtectionKeys
		{
			get
			{
				// Built anew on each read: the username always, plus the SHA-256 hex of the
				// password when one was given. An empty password therefore yields a single key,
				// and the raw password never appears in the list.
				var protectionKeys = new List<string>(1);

				protectionKeys.Add(AuthenticationParameters.Username);
				if (!string.IsNullOrEmpty(AuthenticationParameters.Password))
				{
					protectionKeys.Add(CalculateHash(AuthenticationParameters.Password));
				}

				return protectionKeys.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets or sets the security question parameters.
		/// </summary>
		/// <value>
		/// The security question parameters.
		/// </value>
		public override SecurityQuestionParameters SecurityQuestionParameters
		{
			get
			{
				// Created lazily with null values so SignInAsync always receives an object, even
				// when the executor did not require a security answer and never set one.
				if (securityQuestionParameters == null)
				{
					securityQuestionParameters =
						new SecurityQuestionParameters(null, null);
				}

				return securityQuestionParameters;
			}
			set
			{
				securityQuestionParameters = value;
			}
		}

		/// <summary>
		/// Executes the operation.
		/// </summary>
		/// <exception cref="ProtectableOperationFailedException">
		/// The operation is rejected, or the list of catchable exceptions ends.
		/// </exception>
		public override async Task Execute()
		{
			try
			{
				// The result is assigned only on success; after a failure, Result keeps its
				// previous value.
				result = await authenticationUtils.SignInAsync(
					AuthenticationParameters,
					SecurityQuestionParameters,
					signatureKey);
			}
			catch (LogonFailureException exception)
			{
				// form an error message according to a failure reason
				switch (exception.Reason)
				{
					// Password expiry and must-change carry no details, and the executor does not
					// count these two reasons as failed attempts.
					case LogonFailureReason.PasswordHasExpired:
						throw CreateException(
							ResourceProvider.GetString("SignIn.PasswordExpiredMustBeChanged_Srv"),
							null,
							exception.Reason);

					case LogonFailureReason.PasswordMustChange:
						throw CreateException(
							ResourceProvider.GetString("SignIn.ChangePasswordMessage_Srv"),
							null,
							exception.Reason);

					case LogonFailureReason.AccountHasBeenDisabled:
						throw CreateException(
							ResourceProvider.GetString("SignIn.AccountDisabledContactAdmin_Srv"),
							null,
							exception.Reason);

					case LogonFailureReason.AccountHasExpired:
						throw CreateException(
							ResourceProvider.GetString("SignIn.AccountExpiredContactAdmin_Srv"),
							null,
							exception.Reason);

					case LogonFailureReason.InvalidLogonTimeRestriction:
						throw CreateException(
							ResourceProvider.GetString("SignIn.YouNotAllowedLogonTime_Srv"),
							null,
							exception.Reason);

					case LogonFailureReason.UsernameIsAmbiguous:
						throw CreateException(
							ResourceProvider.GetString("SignIn.UsernameIsAmbiguous_Srv"),
							null,
							exception.Reason);

					// Only invalid credentials and administrator lockout add details, which are
					// built from the exception's AdditionalInfo.
					case LogonFailureReason.InvalidLoginCredentials:
						throw CreateException(
							ResourceProvider.GetString("SignIn.ErrorLoginPasswordNotMatch_Srv"),
							BuildInvalidCredentialsErrorDetails(exception),
							exception.Reason);

					case LogonFailureReason.AdministratorLockedOut:
						throw CreateException(
							ResourceProvider.GetString("SignIn.AccountLockOut_Srv"),
							BuildAccountLockedOutErrorDetails(exception),
							exception.Reason);

					// Any other reason falls back to the exception's own message.
					default:
						throw CreateException(exception.Message, null, exception.Reason);
				}
			}
			catch (InvalidSecurityAnswerException)
			{
				// No message is given; the SecurityQuestionAnswer source makes the executor count
				// the attempt, since only Operation errors can be exempt.
				throw new ProtectableOperationFailedException(
					ProtectableOperationErrorSource.SecurityQuestionAnswer);
			}
		}

		public AuthOperationResult Result
		{
			get { return result; }
			internal set { this.result = value; }
		}

		/// <summary>
		/// Expects AdditionalInfo to be a boxed int. For example, 3 gives the plural template
		/// filled with 3 and 1 gives the singular message; 0, a negative value, a missing value or
		/// another type gives an empty string.
		/// </summary>
		private string BuildInvalidCredentialsErrorDetails(LogonFailureException exception)
		{
			if (exception.AdditionalInfo != null)
			{
				try
				{
					// The unboxing cast throws InvalidCastException for any other type, and the
					// catch below turns that into no details.
					int numberOfFailedAttempts = (int)exception.AdditionalInfo;

					if (numberOfFailedAttempts > 1)
					{
						string message = string.Format(
							CultureInfo.CurrentCulture,
							ResourceProvider.GetString("SignIn.LockAccountInvalidAttemptsTemplate_Srv"),
							numberOfFailedAttempts);

						return message;
					}
					else if (numberOfFailedAttempts == 1)
					{
						return ResourceProvider.GetString("SignIn.LockAccountInvalidAttempt_Srv");
					}
				}
				catch (InvalidCastException)
				{
					// do nothing
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Expects AdditionalInfo to be a boxed TimeSpan holding the remaining lockout time; a
		/// negative span, a missing value or another type yields no details.
		/// </summary>
		private string BuildAccountLockedOutErrorDetails(LogonFailureException exception)
		{
			if (exception.AdditionalInfo != null)
			{
				try
				{
					TimeSpan ts = (TimeSpan)exception.AdditionalInfo;
					if (ts < TimeSpan.Zero)
					{
						return string.Empty;
					}

					// The value is truncated, not rounded: 90 seconds gives 1 and 150 seconds
					// gives 2, so anything under two minutes uses the singular message.
					int minutes = (int)ts.TotalMinutes;
					if (minutes == 0 || minutes == 1)
					{
						return ResourceProvider.GetString("SignIn.PleaseTryAfterMinute_Srv");
					}
					else
					{
						return string.Format(
							CultureInfo.CurrentCulture,
							ResourceProvider.GetString("SignIn.PleaseTryAfterMinutesTemplate_Srv"),
							minutes);
					}
				}
				catch (InvalidCastException)
				{
					// do nothing
				}
			}
			return string.Empty;
		}

		private ProtectableOperationFailedException CreateException(
			string message,
			string details,
			LogonFailureReason reason)
		{
			// When protection and its generic-message option are both enabled, the specific
			// message and details are dropped in favour of one generic text, but the reason code
			// is still attached.
			var configuration = ExecutionContext.ActiveConfiguration;
			var settings = configuration != null ? configuration.SignInBruteForceProtectionSettings : null;
			if (settings != null && settings.Enabled && settings.ShowGenericErrorMessageEnabled)
			{
				return new ProtectableOperationFailedException(
					ResourceProvider.GetString("SignIn.GenericLoginError_Srv"),
					ProtectableOperationErrorSource.Operation,
					(int)reason);
			}
			else
			{
				return new ProtectableOperationFailedException(
					message, 
					details,
					ProtectableOperationErrorSource.Operation,
					(int)reason);
			}
		}
	}
}
