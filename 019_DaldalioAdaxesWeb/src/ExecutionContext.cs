/*
 * Provides one context object per request, holding the authenticated user, the session state and a
 * lazily found nearest service. Create stores the instance in the request's item dictionary under
 * a fixed key and returns that instance on later calls in the same request, so the user is
 * resolved and initialized once per request. The nearest service is looked up first in the user's
 * own domain and then in the computer's domain.
 */
using System;
using System.Collections;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Profile;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Security;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using System.Web;

namespace Daldalio.Adaxes.Web
{
	public class ExecutionContext
	{
		#region Constructors
		/// <summary>
		/// sessionState is assigned before UserInfo is built and initialized, so the context that
		/// UserInfo receives already holds it.
		/// </summary>
		private ExecutionContext(UserIdentity currentUserIdentity,
			IDictionary sessionState)
		{
			this.sessionState = sessionState;
			this.currentUser = new UserInfo(currentUserIdentity, this);

			// Initialize current user properties.
			this.currentUser.Init();
		}
		#endregion

		#region Properties
		public IDictionary SessionState
		{
			get { return sessionState; }
		}
		public UserInfo CurrentUser
		{
			get { return currentUser; }
		}
		/// <summary>
		/// Not locked. The lookup runs on first access, and again only if it returned null.
		/// </summary>
		public IAdmService NearestService
		{
			get
			{
				if (nearestService == null)
				{
					nearestService = FindNearestService();
				}
				return nearestService;
			}
		}
		#endregion

		#region Public methods
		public static ExecutionContext Create(HttpContext httpContext)
		{
			if (httpContext == null)
			{
				throw new ArgumentNullException("httpContext");
			}

			// Checked before authentication, so a repeat call in the same request skips reading
			// the identity and wrapping the session.
			ExecutionContext context = httpContext.Items[keyInstance] as ExecutionContext;
			if (context != null)
			{
				return context;
			}

			UserIdentity currentUserIdentity = AuthenticationUtils.GetUserIdentity(httpContext);
			SessionStateDictionary sessionState = new SessionStateDictionary(httpContext.Session);
			return Create(currentUserIdentity, httpContext.Items, sessionState);
		}
		public static ExecutionContext Create(UserIdentity currentUserIdentity,
			IDictionary currentRequestState, IDictionary sessionState)
		{
			if (currentUserIdentity == null)
			{
				throw new ArgumentNullException("currentUserIdentity");
			}
			// Unauthenticated identities are rejected before the request cache is checked, even if
			// a context is already stored.
			if (!currentUserIdentity.IsAuthenticated)
			{
				throw new ArgumentException(Strings.ErrorContextNotAuthUsers);
			}

			if (currentRequestState == null)
			{
				throw new ArgumentNullException("currentRequestState");
			}
			if (sessionState == null)
			{
				throw new ArgumentNullException("sessionState");
			}

			ExecutionContext context = currentRequestState[keyInstance]
				as ExecutionContext;
			if (context != null)
			{
				return context;
			}

			context = new ExecutionContext(currentUserIdentity, sessionState);
			// Storing the context here is what makes later Create calls in this request return the
			// same instance.
			currentRequestState[keyInstance] = context;
			return context;
		}
		#endregion

		#region Private methods
		private IAdmService FindNearestService()
		{
			string currentUsername = null;
			string currentPassword = null;
			// Only forms-authenticated users pass an explicit principal name and password. Other
			// authentication types pass null for both.
			if (CurrentUser.Identity.AuthenticationType == AuthenticationType.Forms)
			{
				currentUsername = NetworkCredentialHelper.ExtractUserPrincipalName(
					CurrentUser.Identity.Credential);
				currentPassword = CurrentUser.Identity.Credential.Password;
			}
			try
			{
				PrincipalCracker cracker = new PrincipalCracker(CurrentUser.Identity.Name);
				return AdmObjectFactory.AdaxesNamespace.GetNearestService(
					cracker.NormalizedDomainName, currentUsername, currentPassword);
			}
			catch (System.Runtime.InteropServices.COMException exc)
			{
				// Falls back to the domain of the computer running the code. If that also fails,
				// the first attempt's COMException is thrown instead of the fallback's error.
				try
				{
					return AdmObjectFactory.AdaxesNamespace.GetNearestService(
						Interop.SafeNativeMethods.GetComputerDomainName(null),
						currentUsername, currentPassword);
				}
				catch (System.Runtime.InteropServices.ExternalException)
				{
					throw exc;
				}
			}
		}
		#endregion

		#region Fields
		private const string keyInstance = "ExecutionContext.Instance";

		private IDictionary sessionState;
		private UserInfo currentUser;
		private IAdmService nearestService;
		#endregion
	}
}
