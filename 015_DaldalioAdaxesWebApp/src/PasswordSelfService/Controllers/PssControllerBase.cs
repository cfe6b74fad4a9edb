/*
 * Provides the shared base for password self-service Web API controllers. It holds a configuration
 * restrictor, an authenticated-user provider and a crypto manager, and each must be non-null at
 * construction. A derived action can call EnsurePssComponentIsEnabled first to reject requests
 * while self-service is switched off. It can then call GetPssOps to reach the signed-in user's
 * self-service operations.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Controllers
{
	using System;
	using System.Security.Authentication;
	using System.Web.Http;

	using global::Autofac;

	using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
	using Daldalio.Adaxes.Web.Common.Utils;
	using Daldalio.Adaxes.Web.Core;
	using Daldalio.Adaxes.Web.Core.AccessControl;
	using Daldalio.Adaxes.Web.Core.Common;
	using Daldalio.Adaxes.Web.Core.Common.Errors;
	using Daldalio.Adaxes.Web.Core.Directory;
	using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;

	public abstract class PssControllerBase : ApiController
	{
		private readonly IAppConfigurationRestrictor configurationRestrictor;
		private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
		private readonly ICryptoManager cryptoManager;

		protected PssControllerBase(IAppConfigurationRestrictor configurationRestrictor,
			IAuthenticatedUserInfoProvider authUserInfoProvider, ICryptoManager cryptoManager)
		{
			// Each dependency is checked here so the accessors and helpers below never dereference
			// null.
			if (configurationRestrictor == null)
			{
				throw new ArgumentNullException("configurationRestrictor");
			}

			if (authUserInfoProvider == null)
			{
				throw new ArgumentNullException("authUserInfoProvider");
			}

			if (cryptoManager == null)
			{
				throw new ArgumentNullException("cryptoManager");
			}

			this.configurationRestrictor = configurationRestrictor;
			this.authUserInfoProvider = authUserInfoProvider;
			this.cryptoManager = cryptoManager;
		}

		protected IAppConfigurationRestrictor ConfigurationRestrictor
		{
			get
			{
				return configurationRestrictor;
			}
		}

		protected IAuthenticatedUserInfoProvider AuthUserInfoProvider
		{
			get
			{
				return authUserInfoProvider;
			}
		}

		public ICryptoManager CryptoManager
		{
			get
			{
				return cryptoManager;
			}
		}

		/// <summary>
		/// Throws the action-not-allowed error whenever the restrictor reports password
		/// self-service disabled, and returns normally otherwise.
		/// </summary>
		protected void EnsurePssComponentIsEnabled()
		{
			if (!configurationRestrictor.PasswordSelfServiceEnabled)
			{
				throw ErrorUtils.CreateActionNotAllowedException();
			}
		}

		/// <summary>
		/// Casts the authenticated user to its self-service operations. If that throws
		/// UnauthorizedAccessException and suppressException is true, it returns null instead, so
		/// callers passing true must handle null.
		/// </summary>
		protected IPasswordSelfServiceOps GetPssOps(bool suppressException)
		{
			try
			{
				return authUserInfoProvider.GetAuthUser().As<IPasswordSelfServiceOps>();
			}
			catch (UnauthorizedAccessException)
			{
				if (suppressException)
				{
					return null;
				}
				// A bare throw keeps the original stack trace.
				throw;
			}
		}
	}
}
