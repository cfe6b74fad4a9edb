using System.Web;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common
{
	/// <summary>
	/// Represents the basic Presenter class which is part of
	/// the Model-View-Presenter pattern.
	/// </summary>
	/// <typeparam name="T">The type of the class which implements the <see cref="Web.Common.IView"/> interface.</typeparam>
	public abstract class AuthenticatedUserPresenter<T> : Presenter<T> where T : IView
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="T:AuthenticatedUserPresenter"/> class.
		/// </summary>
		/// <param name="view">The view.</param>
		protected AuthenticatedUserPresenter(T view) : base(view) { }

		#endregion

		#region Properties

		/// <summary>
		/// Gets the <see cref="global::Daldalio.Adaxes.Web.Common.AuthenticatedUserInfo"/> object holding information about the current user.
		/// </summary>
		protected AuthenticatedUserInfo CurrentUserInfo
		{
			get
			{
				// The user info is looked up on every access and is not cached by this presenter.
				return AuthenticatedUserInfo.GetCurrentUserInfo(View.Context);
			}
		}

		/// <summary>
		/// Gets the nearest and most suitable Adaxes service for the execution of the current request context.
		/// </summary>
		/// <value>The nearest Adaxes service instance.</value>
		protected IAdmService NearestService
		{
			get
			{
				// The service is resolved on every access, so the nearest service can change
				// between calls.
				return AdaxesServiceFactory.Instance.GetNearestService(View.Context);
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Binds to the directory object represented by the specified object path. 
		/// </summary>
		/// <param name="objPath">The object path representing the directory object to which this presenter should bind.</param>
		/// <returns>The <see cref="IAdmTop"/> object for the target directory object.</returns>
		protected IAdmTop BindToDirectoryObject(string objPath)
		{
			return BindToDirectoryObject(new AdsPath(objPath));
		}

		/// <summary>
		/// Binds to the directory object represented by the specified object path. 
		/// </summary>
		/// <param name="objPath">The object path represetning the directory object to which this presenter should bind.</param>
		/// <returns>The <see cref="IAdmTop"/> object for the target directory object.</returns>
		protected IAdmTop BindToDirectoryObject(AdsPath objPath)
		{
			// Binding uses the default authentication flags together with the request context.
			return AdmObjectFactory.GetObject<IAdmTop>(objPath, View.Context, default(ADS_AUTHENTICATION_ENUM));
		}

		/// <summary>
		/// Redirects the current page to the same one (with the same URL parameters),
		/// but with the specified new object path in the "path" argument.
		/// </summary>
		/// <param name="objectPath">The new object path (in canonical form) the page should open for.</param>
		protected void RedirectToSamePageWithUpdatedPath(string objectPath)
		{
			// The query string is copied because Request.QueryString is read-only. All other
			// parameters are kept.
			System.Collections.Specialized.NameValueCollection qs =
				new System.Collections.Specialized.NameValueCollection(
					View.Context.Request.QueryString);

			// This replaces an existing "path" parameter or adds one if it is absent.
			qs["path"] = objectPath;

			string relUrl = UrlBuilder.BuildUrl(
				View.Context.Request.AppRelativeCurrentExecutionFilePath, qs);
			// The app-relative "~/" path is resolved by Response.Redirect, which also ends the
			// response with ThreadAbortException.
			View.Context.Response.Redirect(relUrl);
		}
		#endregion Methods
	}
}
