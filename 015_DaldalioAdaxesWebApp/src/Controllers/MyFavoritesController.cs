using System.Linq.Expressions;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Directory.Id;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Favorites.Api;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.IdFieldConverter;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Controllers.Results;
using Daldalio.Adaxes.Web.Core.Favorites;
using Daldalio.Adaxes.Web.Core.Favorites.Dto;
using Daldalio.Adaxes.Web.Core.Favorites.Folders;


namespace Daldalio.Adaxes.Web.App.Controllers
{
	/// <summary>
	/// Provides operations with the Favorites for an authenticated user.
	/// </summary>
	[Authorize]
	[Route("api/my/favorites")]
	[ApiController]
	public class MyFavoritesController : MediatorApiController
	{
		private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
		private readonly IHostAppOperationsSettings hostAppSettings;


		/// <summary>
		/// Initializes a new instance of the <see cref="MyFavoritesController"/> class.
		/// </summary>
		public MyFavoritesController(
				IAuthenticatedUserInfoProvider authUserInfoProvider,
				IHostAppOperationsSettings hostAppSettings)
		{
			this.authUserInfoProvider = authUserInfoProvider;
			this.hostAppSettings = hostAppSettings;
		}


		/// <summary>
		/// Retrieves contents of the Favorites for the current user.
		/// </summary>
		/// <returns>Contents of the Favorites for the current user.</returns>
		[HttpGet]
		public FavoritesDto GetFavorites()
		{
			// Object properties are loaded because the returned content shows them.
			var favorites = GetFavoritesAccessor(true);
			return favorites.GetFavorites();
		}


		/// <summary>
		/// Updates a contents of the Favorites for the current user.
		/// </summary>
		/// <returns>An updated contents of the Favorites for the current user or <see langword="null"/>.</returns>
		[HttpPut]
		public FavoritesDto? SetFavorites(UpdateFavoritesRequest request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));
			// Properties are not fetched up front; if a result is requested, the data is reloaded
			// with properties after the update so the response reflects the saved state.
			var favorites = GetFavoritesAccessor(false);
			favorites.UpdateFavorites(request.LastFolderId, request.Root);
			if (!request.ReturnValue)
				return null;
			favorites.LoadData(true);
			return favorites.GetFavorites();
		}


		/// <summary>
		/// Deletes folders or/and objects from the Favorites.
		/// </summary>
		/// <returns>The contents of the Favorites for the current user</returns>
		[HttpPost("remove")]
		public FavoritesDto Remove(RemoveFromFavoritesRequest request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			var favorites = GetFavoritesAccessor(true);
			favorites.Remove(request.Ids);
			return favorites.GetFavorites();
		}


		/// <summary>
		/// Adds objects to the Favorites.
		/// </summary>
		/// <returns>The contents of the Favorites for the current user.</returns>
		[HttpPost("add")]
		public FavoritesDto AddObject(AddToFavoritesRequest request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			var favorites = GetFavoritesAccessor(true);
			favorites.AddObjects(request.ObjectIds, request.FolderId);
			return favorites.GetFavorites();
		}


		/// <summary>
		/// Creates a new folder in the Favorites.
		/// </summary>
		/// <returns>The contents of the Favorites for the current user.</returns>
		[HttpPost("createFolder")]
		public FavoritesDto CreateFolder(CreateFolderRequest request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			var favorites = GetFavoritesAccessor(true);
			favorites.AddFolder(request.Id, request.Name, request.ParentId);
			return favorites.GetFavorites();
		}

		
		/// <summary>
		/// Rename a folder in the Favorites.
		/// </summary>
		/// <returns>The contents of the Favorites for the current user.</returns>
		[HttpPost("updateFolder")]
		public FavoritesDto? UpdateFolder(UpdateFolderRequest request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			// Properties are fetched only when the updated content is returned.
			var favorites = GetFavoritesAccessor(request.ReturnValue);
			favorites.UpdateFolder(request.Id, request.Changes);
			return request.ReturnValue ? favorites.GetFavorites() : null;
		}


		/// <summary>
		/// Moves objects or folders to the specified folder.
		/// </summary>
		/// <returns>The contents of the Favorites for the current user.</returns>
		[HttpPost("moveTo")]
		public FavoritesDto UpdateFolder(MoveToFolderRequest request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			var favoriteAccessor = GetFavoritesAccessor(true);
			favoriteAccessor.MoveToFolder(request.Ids, request.NewParentId);
			return favoriteAccessor.GetFavorites();
		}


				
		/// <summary>
		/// Every action goes through here, so disabled Favorites are refused before any user data
		/// is loaded.
		/// </summary>
		private IFavoritesAccessor GetFavoritesAccessor(bool fetchObjectProps)
		{
			if (!hostAppSettings.FavoritesEnabled)
				throw new ActionNotAllowedException(Strings.ErrorFavoritesNotAvailable);

			// The accessor is bound to the authenticated user's directory object, so each user
			// sees only their own Favorites.
			var associatedObject = authUserInfoProvider.GetAuthUser();
			var favoriteAccessor = associatedObject.As<IFavoritesAccessor>();
			// Data is loaded before the accessor is returned; callers depend on it being ready.
			favoriteAccessor.LoadData(fetchObjectProps);

			return favoriteAccessor;
		}
	}
}
