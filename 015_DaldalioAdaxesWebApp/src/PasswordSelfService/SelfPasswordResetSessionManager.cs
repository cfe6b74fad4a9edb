/*
 * Creates, looks up and validates self-service password reset sessions. CreatePssManager throttles
 * each call with a counter-based random delay, builds a manager for the username, and stores a
 * session holding the manager's cookie under a generated key. GetPssManager later turns that key
 * back into a manager through the factory. ValidateCaptcha marks a session as solved, which
 * GetPssManager requires for brute-force protected calls when captcha is enabled.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
	using System;
	using System.Linq;
	using System.Net;
	using System.Security.Authentication;
	using System.Threading.Tasks;

	using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Web.App.PasswordSelfService.Controllers;
	using Daldalio.Adaxes.Web.Core.AccessControl;
	using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Pss;
	using Daldalio.Adaxes.Web.Core.Common.Errors;
	using Daldalio.Adaxes.Web.Core.Http;
	using Daldalio.Adaxes.Web.Core.Localization;
	using Daldalio.Adaxes.Web.Core.Utils;
	using Daldalio.Adaxes.Web.Core.Utils.Logging;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;



	public class SelfPasswordResetSessionManager : ISelfPasswordResetSessionManager
	{
		/// <summary>
		/// Lifetime passed both when a session is stored and when its captcha flag is recorded.
		/// </summary>
		private readonly TimeSpan sessionLifetime = TimeSpan.FromMinutes(2);

		/// <summary>
		/// Per-username cap on stored sessions; a new session is refused once this many exist.
		/// </summary>
		private const int MaxUserSessionsCount = 20;

		private readonly IResourceProvider resourceProvider;
		private readonly ISelfPasswordResetManagerFactory selfPasswordResetManagerFactory;
		private readonly ISelfPasswordResetSessionStorage sessionStorage;
		private readonly IPasswordSelfServiceRequestCounter requestCounter;
		private readonly IDelayer delayer;
		private readonly SelfPasswordResetSessionCreator sessionCreator;
		private readonly ICaptchaService captchaService;
		private readonly AppHttpRequestState requestState;

		public SelfPasswordResetSessionManager(IResourceProvider resourceProvider,
			ISelfPasswordResetManagerFactory selfPasswordResetManagerFactory, ISelfPasswordResetSessionStorage sessionStorage,
			IPasswordSelfServiceRequestCounter requestCounter, IDelayer delayer, SelfPasswordResetSessionCreator sessionCreator,
			ICaptchaService captchaService, AppHttpRequestState requestState)
		{

			if (resourceProvider == null)
			{
				throw new ArgumentNullException("resourceProvider");
			}

			if (selfPasswordResetManagerFactory == null)
			{
				throw new ArgumentNullException("selfPasswordResetManagerFactory");
			}

			if (sessionStorage == null)
			{
				throw new ArgumentNullException("sessionStorage");
			}

			if (requestCounter == null)
			{
				throw new ArgumentNullException("requestCounter");
			}

			if (delayer == null)
			{
				throw new ArgumentNullException("delayer");
			}

			if (sessionCreator == null)
			{
				throw new ArgumentNullException("sessionCreator");
			}

			if (captchaService == null)
			{
				throw new ArgumentNullException("captchaService");
			}

			if (requestState == null)
			{
				throw new ArgumentNullException("requestState");
			}

			this.resourceProvider = resourceProvider;
			this.selfPasswordResetManagerFactory = selfPasswordResetManagerFactory;
			this.sessionStorage = sessionStorage;
			this.requestCounter = requestCounter;
			this.delayer = delayer;
			this.sessionCreator = sessionCreator;
			this.captchaService = captchaService;
			this.requestState = requestState;
		}

		public async Task<ISelfPasswordResetManager> CreatePssManager(SelfPasswordResetSessionModel passwordResetModel)
		{
			if (passwordResetModel == null)
			{
				throw new ArgumentNullException("passwordResetModel");
			}


			// Checked before counting or delaying, so refused requests neither raise the counter
			// nor wait.
			if (!IsAvailableForUser(passwordResetModel.Username))
			{
				throw new ActivityLimitReachedException(
					resourceProvider.GetString("Pss.SelfPwdResetServiceUnavailable")
				);
			}

			// The counter is incremented before GetDelay reads it, so this request already counts
			// toward its own delay tier.
			requestCounter.Increment();
			await delayer.RandomDelay(GetDelay());

			string cookie;

			var manager = CreateManager(passwordResetModel.Username, out cookie);
			var session = sessionCreator(passwordResetModel.Username, cookie, passwordResetModel.SignatureKey);
			// With captcha disabled the session starts as already checked, so GetPssManager never
			// rejects it for an unsolved captcha.
			session.IsCaptchaChecked = !manager.CaptchaEnabled;
			// The returned storage key becomes the manager's SessionId, which the client sends
			// back to GetPssManager, RenewPssSession and ValidateCaptcha.
			manager.SessionId = sessionStorage.Add(session, sessionLifetime);

			return manager;
		}

		public ISelfPasswordResetManager GetPssManager(string sessionId, bool bruteForceProtected)
		{
			SelfPasswordResetSession session;

			// An unknown id yields ItemNotFoundException here, whereas ValidateCaptcha reports the
			// same case as a 404 WebApiException.
			if (!sessionStorage.TryGetValue(sessionId, out session))
			{
				throw new ItemNotFoundException(resourceProvider.GetString("Pss.SelfPasswordResetSessionExpired_Srv"));
			}

			var result = selfPasswordResetManagerFactory.GetManager(session.Cookie);

			// Captcha is enforced only for brute-force protected callers, and only when the
			// manager has captcha enabled and the session has not passed it yet.
			if (result.CaptchaEnabled && bruteForceProtected && !session.IsCaptchaChecked)
			{
				throw new WebApiException(resourceProvider.GetString("Pss.ErrorCaptchaNotSolved_Srv"), HttpStatusCode.Forbidden);
			}

			return result;
		}

		public bool RenewPssSession(string sessionId)
		{
			return sessionStorage.Renew(sessionId);
		}

		public bool IsSelfUnlockAccountEnabled(string username)
		{
			string cookie;

			// Creates a throwaway manager just to read the unlock flag; finally releases it by
			// cookie even if reading the flag throws.
			var manager = CreateManager(username, out cookie);

			try
			{
				return manager.CanAccountBeUnlocked;
			}
			finally
			{
				selfPasswordResetManagerFactory.ReleaseManager(cookie);
			}
		}

		public bool ValidateCaptcha(string sessionId, CaptchaParameters captchaParameters)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(sessionId, "sessionId");

			if (captchaParameters == null)
			{
				throw new ArgumentNullException("captchaParameters");
			}

			SelfPasswordResetSession session;

			if (sessionStorage.TryGetValue(sessionId, out session))
			{
				var result = captchaService.IsValid(captchaParameters.CaptchaText, captchaParameters.CaptchaId);

				// Only a correct answer updates the session; a wrong one leaves IsCaptchaChecked
				// unchanged and returns false.
				if (result)
				{
					sessionStorage.CheckCaptcha(sessionId, sessionLifetime);
				}

				return result;
			}

			throw new WebApiException(resourceProvider.GetString("Pss.SelfPasswordResetSessionExpired_Srv"), HttpStatusCode.NotFound);
		}

		private bool IsAvailableForUser(string username)
		{
			// Counts every stored session whose username matches case-insensitively, so sessions
			// for JDOE and jdoe count together; once 20 exist this returns false.
			return sessionStorage.GetItems().Count(x => StringComparer.InvariantCultureIgnoreCase.Equals(x.Value.Username, username)) < MaxUserSessionsCount;
		}

		/// <summary>
		/// Maps the request count to the value given to RandomDelay: up to 50 gives 500, 51–100
		/// gives 1000, 101–500 gives 1500, and above 500 gives 2000. For example, a count of 75
		/// yields 1000.
		/// </summary>
		private int GetDelay()
		{
			int count = requestCounter.GetCount();

			if (count <= 50)
			{
				return 500;
			}

			if (count <= 100)
			{
				return 1000;
			}

			if (count <= 500)
			{
				return 1500;
			}
			return 2000;
		}

		private ISelfPasswordResetManager CreateManager(string username, out string cookie)
		{
			var signInSettings = this.requestState.ActiveConfiguration.SignInUsernameSettings;

			// The default domain is passed only when it is enabled in the active sign-in settings,
			// and null otherwise.
			var defaultDomain = signInSettings.DefaultDomainEnabled ?
				signInSettings.DefaultDomain
				: null;
			var domains = signInSettings.UsernameProperties.ToArray();
			var clientAddress = requestState.UserHost.Address;

			return selfPasswordResetManagerFactory.CreateManager(username, new UsernameParameters(defaultDomain, domains), clientAddress,
					 out cookie);
		}
	}
}
