using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Favorites.Api;
using Daldalio.Adaxes.Web.Core.Favorites.Dto;
using static Daldalio.Adaxes.Web.App.Resources.Strings;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	/// <summary>
	/// Webcore API controller for personal favorites.
	/// </summary>
	[Authorize]
	[ApiController]
	[Route("api/my/favorites")]
	public class FavoritesController : MediatorApiController
	{
		/// <summary>
		/// Read on every mutating request, so turning favorites off takes effect without restarting
		/// the controller. Reading favorites is not gated by it.
		/// </summary>
		private readonly IHostAppOperationsSettings hostAppSettings;

		/// <summary>
		/// Constructor.
		/// </summary>
		public FavoritesController(
			IHostAppOperationsSettings hostAppSettings) =>
			this.hostAppSettings = hostAppSettings;

		/// <summary>
		/// Gets personal favorites.
		/// </summary>
		/// <param name="storageId">Optional favorites storage Id.</param>
		[HttpGet]
		public Task<FavoritesDto> GetFavorites([FromQuery] FavoritesStorageId storageId) =>
			Mediator.Send(new GetFavoritesRequest { StorageId = storageId });

		/// <summary>
		/// Updates personal favorites.
		/// </summary>
		/// <param name="request">The update favorites request.</param>
		[HttpPut]
		public Task<FavoritesDto> SetFavorites(UpdateFavoritesRequest request)
		{
			// The check runs before the request is sent, so a disabled setting stops the change
			// before any handler sees it and the client gets the not-available error instead.
			EnsureFavoritesEnabled();
			return Mediator.Send(request);
		}

		/// <summary>
		/// Removes an object from personal favorites.
		/// </summary>
		/// <param name="request">The remove favorites request.</param>
		[HttpPost("remove")]
		public Task<FavoritesDto> Remove(RemoveFromFavoritesRequest request)
		{
			EnsureFavoritesEnabled();
			return Mediator.Send(request);
		}

		/// <summary>
		/// Adds an object to personal favorites.
		/// </summary>
		/// <param name="request">The add to favorites request.</param>
		[HttpPost("add")]
		public Task<FavoritesDto> AddObject(AddToFavoritesRequest request)
		{
			EnsureFavoritesEnabled();
			return Mediator.Send(request);
		}

		/// <summary>
		/// Creates a favorites folder.
		/// </summary>
		/// <param name="request">The create folder request.</param>
		[HttpPost("createFolder")]
		public Task<FavoritesDto> CreateFolder(CreateFolderRequest request)
		{
			EnsureFavoritesEnabled();
			return Mediator.Send(request);
		}

		/// <summary>
		/// Updates a folder.
		/// </summary>
		/// <param name="request">The update folder request.</param>
		[HttpPost("updateFolder")]
		public Task<FavoritesDto> UpdateFolder(UpdateFolderRequest request)
		{
			EnsureFavoritesEnabled();
			return Mediator.Send(request);
		}

		/// <summary>
		/// Moves a Favorites item to another folder.
		/// </summary>
		/// <param name="request">The move to folder request.</param>
		[HttpPost("moveTo")]
		public Task<FavoritesDto> UpdateFolder(MoveToFolderRequest request)
		{
			EnsureFavoritesEnabled();
			return Mediator.Send(request);
		}

		/// <summary>
		/// Guards every endpoint that changes favorites. GetFavorites does not call it, so existing
		/// favorites stay readable while the feature is off.
		/// </summary>
		private void EnsureFavoritesEnabled()
		{
			if (!hostAppSettings.FavoritesEnabled)
			{
				// Thrown synchronously, before a task is created, so the caller sees the failure
				// even though the method returns a Task.
				throw new ActionNotAllowedException(ErrorFavoritesNotAvailable);
			}
		}
	}
}
