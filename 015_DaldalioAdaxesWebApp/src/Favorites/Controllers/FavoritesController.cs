/*
 * Defines request models for adding a favorite and creating a favorites folder, plus a base Web
 * API controller for favorites actions that requires authorization and is limited to the standard
 * web interface configuration. Derived controllers call GetFavoritesManager, which first checks
 * that favorites are enabled and then lazily obtains the favorites operations from the
 * authenticated user object, keeping them for the life of the controller instance.
 * ClearFavoritesCache removes the current user's entry from the shared favorites item storage,
 * which is keyed by the user's SID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Favorites;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Errors.Http;
using Daldalio.Adaxes.Web.Core.Common.Resources;
using Daldalio.Adaxes.Web.Core.Directory.ModificationOps;
using Daldalio.Adaxes.Web.Core.Directory.UserFavorites;

namespace Daldalio.Adaxes.Web.App.Favorites.Controllers {
	/// <summary>
	/// Immutable once constructed; only Name is marked required for validation, so Id may be
	/// Guid.Empty and DestinationPath may be null.
	/// </summary>
	public class FavoritesAddModel {

		private readonly Guid id;
		private readonly string name;
		private readonly string destinationPath;

		public FavoritesAddModel ( Guid id, string name, string destinationPath ) {
			this.id = id;
			this.name = name;
			this.destinationPath = destinationPath;
		}

		public Guid Id => id;

		[ Required ]
		public string Name => name;

		public string DestinationPath => destinationPath;
	}

	public class FavoritesCreateFolderModel {

		private readonly string parentPath;
		private readonly string name;

		public FavoritesCreateFolderModel ( string parentPath, string name ) {
			this.parentPath = parentPath;
			this.name = name;
		}

		public string ParentPath => parentPath;

		public string Name => name;
	}

}

namespace Daldalio.Adaxes.Web.App.Favorites.Controllers {

	[ AdmAuthorize ]
	[ ConfigurationTypeRestrictFilter ( WebInterfaceConfigurationType.Standard ) ]
	public class FavoritesBaseController : ApiController {

		private readonly IAppConfigurationRestrictor configurationRestrictor;
		private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
		private readonly IFavoritesItemsStorage favoritesItemsStorage;
		/// <summary>
		/// Null until the first GetFavoritesManager call fills it; it is not readonly because it is
		/// assigned lazily.
		/// </summary>
		private IUserFavoriteOps favoritesManager;
		
		public FavoritesBaseController (
				IAppConfigurationRestrictor configurationRestrictor,
				IAuthenticatedUserInfoProvider authUserInfoProvider,
				IFavoritesItemsStorage favoritesItemsStorage
			) {
			// Each dependency is mandatory, and a null argument fails construction with
			// ArgumentNullException.
			if ( configurationRestrictor == null ) {
				throw new ArgumentNullException ( nameof ( configurationRestrictor ) );
			}
			if ( authUserInfoProvider == null ) {
				throw new ArgumentNullException ( nameof ( authUserInfoProvider ) );
			}
			if ( favoritesItemsStorage == null ) {
				throw new ArgumentNullException ( nameof ( favoritesItemsStorage ) );
			}

			this.configurationRestrictor = configurationRestrictor;
			this.authUserInfoProvider = authUserInfoProvider;
			this.favoritesItemsStorage = favoritesItemsStorage;
			
			favoritesManager = null;
		}

		protected IFavoritesItemsStorage FavoritesItemsStorage => favoritesItemsStorage;

		protected IUserFavoriteOps GetFavoritesManager () {
			// Checked on every call, before any cached manager is returned, so disabled favorites
			// are refused even when the manager was already fetched.
			if ( !configurationRestrictor.FavoritesEnabled ) {
				throw new WebApiException ( Strings.ErrorFavoritesNotAvailable, HttpStatusCode.MethodNotAllowed );
			}

			if ( favoritesManager == null ) {
				Daldalio.Adaxes.Web.Core.Common.IDirectoryObject currentUser = authUserInfoProvider.GetAuthUser ();
				favoritesManager = currentUser.As < IUserFavoriteOps > ();
			}

			return favoritesManager;
		}

		protected Adsi.Sid GetCurrentUserSid () {
			return authUserInfoProvider.GetAuthUserInfo ().ObjectSid;
		}

		/// <summary>
		/// Drops only this user's entry from the storage shared across requests, using the
		/// authenticated user's SID as the key.
		/// </summary>
		protected void ClearFavoritesCache () {
			Adsi.Sid sid = GetCurrentUserSid ();
			favoritesItemsStorage.Remove ( sid );
		}
	}

}
