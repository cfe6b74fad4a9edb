/*
 * Answers, in plain text, whether a user must enroll for password self-service under the request's
 * active configuration. Each call first waits 2500 ms, then tries to create a self-password-reset
 * manager for the user. If creation succeeds the answer is False, and some
 * SelfPasswordResetException reasons make it True. The output is NeedPssEnroll=True or
 * NeedPssEnroll=False, or GetPssDataError=message when any other exception escapes, always with
 * status 200.
 */
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Pss;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	[Route("{configurationName}/SelfServiceClientInfoProvider.ashx")]
	public class SelfServiceClientInfoController: ControllerBase
	{
		// ReSharper disable once IdentifierTypo
		private readonly IDelayer delayer;
		private readonly ILogger logger;
		private readonly ISelfPasswordResetManagerFactory selfPasswordResetManagerFactory;
		private readonly AppHttpRequestState requestState;

		// ReSharper disable once IdentifierTypo
		private const int ResponseDelayMSec = 2500;
		private const string NeedPssEnrollField = "NeedPssEnroll";
		private const string GetPssDataErrorField = "GetPssDataError";

		// ReSharper disable once IdentifierTypo
		public SelfServiceClientInfoController(IDelayer delayer,
			ILogger logger,
			ISelfPasswordResetManagerFactory selfPasswordResetManagerFactory,
			AppHttpRequestState requestState)
		{
			if (delayer == null)
				throw new System.ArgumentNullException(nameof(delayer));
			if (logger == null)
				throw new System.ArgumentNullException(nameof(logger));
			if (selfPasswordResetManagerFactory == null)
				throw new System.ArgumentNullException(nameof(selfPasswordResetManagerFactory));
			if (requestState == null)
				throw new System.ArgumentNullException(nameof(requestState));

			this.delayer = delayer;
			this.logger = logger;
			this.selfPasswordResetManagerFactory = selfPasswordResetManagerFactory;
			this.requestState = requestState;
		}

		[HttpGet]
		public async Task<ActionResult> GetInfo([FromQuery] string username)
		{
			// The wait comes before any lookup, so every reply, even for an empty username, takes
			// at least this long.
			await delayer.Delay(ResponseDelayMSec);

			string content;

			try
			{
				bool needPssEnroll = CalculateNeedPssEnroll(username);
				content = string.Format(CultureInfo.InvariantCulture, "{0}={1}", NeedPssEnrollField, needPssEnroll);
			}
			catch (System.Exception exc)
			{
				// Only event id 10001 and the username are logged; the exception message goes to
				// the client instead.
				logger.Error(10001, username);

				content = string.Format(CultureInfo.InvariantCulture,
					"{0}={1}", GetPssDataErrorField, exc.Message);
			}

			var result = new ContentResult
			{
				Content = content,
				ContentType = "text/plain",
				StatusCode = 200
			};

			return result;
		}

		private bool CalculateNeedPssEnroll(string username)
		{
			// A null or empty username answers False without contacting the factory.
			if (string.IsNullOrEmpty(username))
				return false;

			try
			{
				var configuration = requestState.ActiveConfiguration;

				string errorEextraInfo;
				// The default domain is passed only when it is enabled, otherwise null; the out
				// value is the key that ReleaseManager takes.
				selfPasswordResetManagerFactory.CreateManager(
					username,
					new UsernameParameters(
						configuration.SignInUsernameSettings.DefaultDomainEnabled? configuration.SignInUsernameSettings.DefaultDomain : null,
						configuration.SignInUsernameSettings.UsernameProperties.ToArray()),
					requestState.UserHost.Address,
					out errorEextraInfo);
				//CreateManager() creates a manager and adds it to dictionary.

				//For avoid memory leaks ReleaseManager() must be called.
				selfPasswordResetManagerFactory.ReleaseManager(errorEextraInfo);

				// Creation succeeded, which this method reads as no enrollment needed.
				return false;
			}
			catch (SelfPasswordResetException exc)
			{
				// A user who is not enrolled, outdated enrollment data or invalid challenges mean
				// enrollment is needed. Other reasons answer False, and exceptions of other types
				// reach the catch in GetInfo.
				if (exc.Reason == SelfPasswordResetExceptionReason.UserIsNotEnrolled
					|| exc.Reason == SelfPasswordResetExceptionReason.UserEnrollmentDataIsOutdated
					|| exc.Reason == SelfPasswordResetExceptionReason.ChallengesInvalid)
				{
					return true;
				}

				return false;
			}
		}
	}
}
