using System;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
	/// <summary>
	/// Executes an operation according to the 
	/// brute force protection configuration parameters.
	/// </summary>
	public class BruteForceProtectedOperationExecutor : IBruteForceProtectedOperationExecutor
	{
		/// <summary>
		/// Limits how many top source addresses go into the warning log entry.
		/// </summary>
		private const int logAddressesCount = 10;
		/// <summary>
		/// An issued ticket lets the client skip captcha and security question checks for 5
		/// minutes.
		/// </summary>
		private const int temporaryTicketLifeTimeM = 5;

		private IBruteForceProtectionAttemptsCounter attemptCounter;
		private IBruteForceTemporaryTicketStorage bruteForceTemporaryTicketStorage;
		private SignInBruteForceProtectionSettings configurationSettings;
		private ICaptchaService captchaService;
		private IResourceProvider resourceProvider;
		private IDelayer delayer;
		private ILogger logger;

		/// <summary>
		/// Static, so all executor instances share it and the warning is logged once per period in
		/// which the limit is exceeded, not once per request.
		/// </summary>
		private static bool limitExcessLogged;

		/// <summary>
		/// Initializes a new instance of the <see cref="BruteForceProtectedOperationExecutor"/> class.
		/// </summary>
		/// <param name="attemptCounter">
		/// An attempt counter implementation.
		/// </param>
		/// <param name="bruteForceTemporaryTicketStorage">
		/// A storage of temporary tickets.
		/// </param>
		/// <param name="activeConfiguration">
		/// A configuration snapshot with brute force protection settings.
		/// </param>
		/// <param name="captchaService">
		/// A captcha validation service.
		/// </param>
		/// <param name="resourceProvider">
		/// A resource provider.
		/// </param>
		/// <param name="delayer">
		/// A type that defines the program workflow delaying policy.
		/// </param>
		/// <param name="logger">
		/// A type that collects diagnostic logs.
		/// </param>
		public BruteForceProtectedOperationExecutor(
			IBruteForceProtectionAttemptsCounter attemptCounter,
			IBruteForceTemporaryTicketStorage bruteForceTemporaryTicketStorage,
			WebUIConfiguration activeConfiguration,
			ICaptchaService captchaService,
			IResourceProvider resourceProvider,
			IDelayer delayer,
			ILogger logger)
		{
			if (bruteForceTemporaryTicketStorage == null)
			{
				throw new ArgumentNullException("bruteForceTemporaryTicketStorage");
			}

			if (attemptCounter == null)
			{
				throw new ArgumentNullException("attemptCounter");
			}

			if (activeConfiguration == null)
			{
				throw new ArgumentNullException("activeConfiguration");
			}

			if (captchaService == null)
			{
				throw new ArgumentNullException("captchaService");
			}

			if (resourceProvider == null)
			{
				throw new ArgumentNullException("resourceProvider");
			}

			if (delayer == null)
			{
				throw new ArgumentNullException("delayer");
			}

			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}

			this.attemptCounter = attemptCounter;
			this.bruteForceTemporaryTicketStorage = bruteForceTemporaryTicketStorage;
			this.captchaService = captchaService;
			// Only the settings snapshot taken at construction is used; later configuration
			// changes do not affect this instance.
			this.configurationSettings = activeConfiguration.SignInBruteForceProtectionSettings;
			this.resourceProvider = resourceProvider;
			this.delayer = delayer;
			this.logger = logger;
		}

		/// <summary>
		/// Executes a sensitive operation according to the current brute force protection configuration.
		/// </summary>
		/// <param name="operation">
		/// The operation to execute.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="operation"/> is <b>null</b>.
		/// </exception>
		/// <exception cref="WebApiException">
		/// The operation is rejected due to the number of failed attempts.
		/// </exception>
		public async Task Execute(IProtectableOperation operation)
		{
			if (operation == null)
			{
				throw new ArgumentNullException("operation");
			}

			// Counted before execution, so the decisions about delay, captcha and security
			// question reflect earlier failures only.
			int attemptCount = attemptCounter.GetAttemptCount(operation);
			if (IsDelayRequired(attemptCount))
			{
				await delayer.RandomDelay(1000);
			}

			bool bruteForceProtectionParametersReceived = operation.BruteForceProtectionParameters != null;
			bool captchaIdSpecifiedImplicitly = false;
			bool securityQuestionAnswerSpecifiedImplicitly = false;
			if (bruteForceProtectionParametersReceived)
			{
				captchaIdSpecifiedImplicitly = !string.IsNullOrEmpty(operation.BruteForceProtectionParameters.CaptchaId);
				securityQuestionAnswerSpecifiedImplicitly = !string.IsNullOrEmpty(operation.BruteForceProtectionParameters.SecurityQuestionAnswer);
			}
			// A client that sends a captcha id or an answer gets it checked even below the
			// threshold; non-short-circuit | is used, but both sides are plain bools here.
			bool captchaRequired = IsCaptchaRequired(attemptCount) | captchaIdSpecifiedImplicitly;
			bool securityQuestionRequired = IsSecurityQuestionRequired(attemptCount) | securityQuestionAnswerSpecifiedImplicitly;

			try
			{
				// execute the operation only after validating of captcha code or a security question answer

				// false if key is not defined on server side
				bool ticketIsValid = false;
				if (bruteForceProtectionParametersReceived)
				{
					string ticket = operation.BruteForceProtectionParameters.TemporaryTicket;
					if (ticket != null)
					{
						ticketIsValid = bruteForceTemporaryTicketStorage.ContainsTicket(ticket);
					}
				}

				// A valid ticket skips both captcha and security question checks, but the delay
				// above has already been applied.
				if (!ticketIsValid)
				{
					if (captchaRequired)
					{
						if (!bruteForceProtectionParametersReceived)
						{
							throw new ProtectableOperationFailedException(
								string.Format(
									CultureInfo.CurrentCulture,
									resourceProvider.GetString("Common.ValueCanNotBeNullTemplate_Srv"),
									"BruteForceProtectionParameters"),
								ProtectableOperationErrorSource.Captcha);
						}

						if (!captchaIdSpecifiedImplicitly)
						{
							throw new ProtectableOperationFailedException(
								string.Format(
									CultureInfo.CurrentCulture,
									resourceProvider.GetString("Common.ValueCanNotBeNullTemplate_Srv"),
									"CaptchaId"),
								ProtectableOperationErrorSource.Captcha);
						}

						if (!captchaService.IsValid(operation.BruteForceProtectionParameters.CaptchaText, operation.BruteForceProtectionParameters.CaptchaId))
						{
							throw new ProtectableOperationFailedException(
								resourceProvider.GetString("SignIn.InvalidCaptchaMessage_Srv"),
								ProtectableOperationErrorSource.Captcha);
						}
					}

					if (securityQuestionRequired)
					{
						var answer = string.Empty;
						if (bruteForceProtectionParametersReceived)
						{
							answer = operation.BruteForceProtectionParameters.SecurityQuestionAnswer;
						}

						if (string.IsNullOrEmpty(answer))
						{
							throw new ProtectableOperationFailedException(
								resourceProvider.GetString("SignIn.SecurityQuestionWrongAnswerMessage"),
								ProtectableOperationErrorSource.SecurityQuestionAnswer);
						}

						// The answer is not compared here; the operation checks it against the
						// configured answer and throws InvalidSecurityAnswerException on mismatch.
						operation.SecurityQuestionParameters =
							new SecurityQuestionParameters(
								answer,
								configurationSettings.SecurityQuestionAnswer);
					}
				}

				await operation.Execute();
			}
			catch (ProtectableOperationFailedException exception)
			{
				// Captcha and security question failures always count as failed attempts.
				bool incCounter = true;

				// password must change rejection is not considered as 
				// a potential malicious activity
				if (exception.ErrorSource == ProtectableOperationErrorSource.Operation &&
					Enum.IsDefined(typeof(LogonFailureReason), exception.ErrorType))
				{
					// ErrorType is checked with IsDefined first, because non-logon errors may
					// carry values outside this enum.
					var reason = (LogonFailureReason)exception.ErrorType;

					if (reason == LogonFailureReason.PasswordMustChange ||
						reason == LogonFailureReason.PasswordHasExpired)
					{
						incCounter = false;
					}
				}

				if (incCounter)
				{
					IncrementCounter(operation);
				}

				attemptCount = attemptCounter.GetAttemptCount(operation);

				// compute again after incrementing of the counter
				captchaRequired = IsCaptchaRequired(attemptCount);
				// Recomputed with the new count so the client learns what the next attempt will
				// need; for example, if CaptchaAttemptsCount is 3, the failure that raises the
				// count from 2 to 3 already asks for a captcha.
				securityQuestionRequired = IsSecurityQuestionRequired(attemptCount);

				var protectionData = new BruteForceProtectionErrorData(exception, captchaRequired, securityQuestionRequired);

				throw new WebApiException(exception.Message, System.Net.HttpStatusCode.Forbidden, exception.Details, protectionData);
			}

			// Reached only on success; every key of this operation starts again from zero.
			attemptCounter.ResetCounter(operation);

			// BruteForceProtectionParameters is never null here, since ProtectableOperation
			// rejects null in its constructor.
			if (operation.BruteForceProtectionParameters.MustGenerateTemporaryTicket)
			{
				operation.TemporaryTicket = bruteForceTemporaryTicketStorage.GenerateAndHoldTicket(
					TimeSpan.FromMinutes(temporaryTicketLifeTimeM));
			}
		}

		private bool IsDelayRequired(int attemptCount)
		{
			// The global warning limit forces a delay for everyone, even when DelayResponseEnabled
			// is off or this operation's count is low.
			return (configurationSettings.DelayResponseEnabled &&
				attemptCount >= configurationSettings.DelayResponseAttemptsCount) ||
				WarningLimitExceeded();
		}

		private bool IsCaptchaRequired(int attemptCount)
		{
			return configurationSettings.Enabled &&
				configurationSettings.CaptchaEnabled &&
				attemptCount >= configurationSettings.CaptchaAttemptsCount;
		}

		private bool IsSecurityQuestionRequired(int attemptCount)
		{
			return configurationSettings.Enabled &&
				configurationSettings.SecurityQuestionEnabled &&
				attemptCount >= configurationSettings.SecurityQuestionAttemptsCount;
		}

		private void IncrementCounter(IProtectableOperation operation)
		{
			attemptCounter.IncrementCounter(operation);

			// log a warning only if the corresponding event has not been message logged yet
			if (WarningLimitExceeded())
			{
				// Logged only on the transition into excess; the flag is cleared when an increment
				// finds the count back below the limit.
				if (!limitExcessLogged)
				{
					// log key addresses
					StringBuilder builder = new StringBuilder();
					builder.AppendLine(
						"Too many failed login attempts to Web Interface. To protect you from a possible brute force attack, all subsequent login attempts will be processed with a delay.\nThe most of failed login attempts originated from the following IPs:");
					foreach (var address in attemptCounter.GetTopAttemptAddresses(logAddressesCount))
					{
						builder.AppendLine(address);
					}

					logger.Warning(builder.ToString());

					limitExcessLogged = true;
				}
			}
			else
			{
				limitExcessLogged = false;
			}
		}

		private bool WarningLimitExceeded()
		{
			// false if warning will not be logged at all
			if (configurationSettings.InvalidLoginWarningLimit == 0)
			{
				return false;
			}

			// Counts distinct tracked keys, not attempts; for example, with a limit of 100, a
			// hundred usernames failing once each reach it.
			return attemptCounter.AttemptKeysCount >= configurationSettings.InvalidLoginWarningLimit;
		}
	}
}
