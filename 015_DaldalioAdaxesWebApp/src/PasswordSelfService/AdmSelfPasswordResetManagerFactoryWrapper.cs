/*
 * Adapts the service's self-password-reset manager factory to
 * IAdmSelfPasswordResetManagerFactoryWrapper. CreateManager builds a manager from the active
 * configuration's sign-in username settings and the caller's host address, and it returns a
 * cookie. GetManager finds a manager again by that cookie, and ReleaseManager frees it. The
 * injected delegate turns each raw manager into a wrapper.
 */
using System;
using System.Linq;

using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
	public class AdmSelfPasswordResetManagerFactoryWrapper : IAdmSelfPasswordResetManagerFactoryWrapper
	{
		private IAdaxesService adaxesService;
		private Common.AppHttpRequestState requestState;
		private Func<IAdmSelfPasswordResetManager5, AdmSelfPasswordResetManagerWrapper> managerCreator;

		public AdmSelfPasswordResetManagerFactoryWrapper( IAdaxesService adaxesService, Common.AppHttpRequestState requestState,
			Func<IAdmSelfPasswordResetManager5, AdmSelfPasswordResetManagerWrapper> managerCreator)
		{
			if ( adaxesService == null )
			{
				throw new ArgumentNullException( "adaxesService" );
			}

			if ( requestState == null )
			{
				throw new ArgumentNullException( "requestState" );
			}

			if ( managerCreator == null )
			{
				throw new ArgumentNullException( "managerCreator" );
			}

			this.adaxesService = adaxesService;
			this.requestState = requestState;
			this.managerCreator = managerCreator;
		}

		/// <summary>
		/// The factory is fetched from the service on every access rather than cached.
		/// </summary>
		private IAdmSelfPasswordResetManagerFactory3 Factory { get { return adaxesService.GetSelfPasswordResetManagerFactory(); } }

		public IAdmSelfPasswordResetManagerWrapper CreateManager( string userName, out string cookie )
		{
			var signInUsernameSettings = requestState.ActiveConfiguration.SignInUsernameSettings;

			// A default domain is passed only when the settings enable it; otherwise null is
			// passed.
			string defaultDomain = signInUsernameSettings.DefaultDomainEnabled ? signInUsernameSettings.DefaultDomain : null;

			string[] usernameProperties = signInUsernameSettings.UsernameProperties.ToArray();

			string defaultUserHostAddress = requestState.UserHost.Address;

			IAdmSelfPasswordResetManager5 manager =
				(IAdmSelfPasswordResetManager5)Factory.CreateManagerEx( userName, defaultDomain, usernameProperties, defaultUserHostAddress, out cookie );

			return managerCreator( manager );
		}

		public IAdmSelfPasswordResetManagerWrapper GetManager( string cookie )
		{
			IAdmSelfPasswordResetManager5 manager = (IAdmSelfPasswordResetManager5)Factory.GetManager( cookie );
			// A null manager from the factory is returned as null instead of being passed to
			// managerCreator.
			if ( manager != null )
			{
				return managerCreator( manager );
			}
			return null;
		}

		public void ReleaseManager( string cookie )
		{
			Factory.ReleaseManager( cookie );
		}
	}
}
