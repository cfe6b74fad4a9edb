/*
 * Handles favorites requests dispatched through MediatR. Each handler takes the authenticated
 * user's favorites accessor, loads the stored favorites for the requested storage, applies one
 * change and usually returns the refreshed favorites. The loading flag decides whether object
 * properties are fetched; writes whose result is not wanted load without them. All work is
 * synchronous and wrapped in Task.FromResult, and the cancellation token goes unused.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Favorites.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Favorites.Api;

/// <summary>
/// Base request: every favorites request names the storage it acts on, and subclasses add the
/// change to apply.
/// </summary>
public class GetFavoritesRequest : IRequest<FavoritesDto>
{
    public FavoritesStorageId StorageId { get; set; }
}

/// <summary>
/// Root and LastFolderId go to UpdateFavorites. When ReturnValue is false, the handler returns
/// null.
/// </summary>
public class UpdateFavoritesRequest : GetFavoritesRequest
{
    public string LastFolderId { get; set; }

    public SetFolderContentDto Root { get; set; }

    public bool ReturnValue { get; set; }
}

public class RemoveFromFavoritesRequest : GetFavoritesRequest
{
    [Required]
    public string[] Ids { get; set; }
}

/// <summary>
/// Id selects the folder. ReturnValue decides both whether object properties are loaded and whether
/// the favorites are returned.
/// </summary>
public class UpdateFolderRequest : GetFavoritesRequest
{
    public string Id { get; set; }
    
    [Required]
    public UpdateFolderChangesDto Changes { get; set; }

    public bool ReturnValue { get; set; }
}

public class MoveToFolderRequest : GetFavoritesRequest
{
    [Required]
    public string[] Ids { get; set; }

    public string NewParentId { get; set; }
}

/// <summary>
/// Each attribute registers this single class under one handler interface per request type,
/// matching the seven interfaces it implements.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<GetFavoritesRequest, FavoritesDto>))]
[ServiceRegistration(typeof(IRequestHandler<UpdateFavoritesRequest, FavoritesDto>))]
[ServiceRegistration(typeof(IRequestHandler<RemoveFromFavoritesRequest, FavoritesDto>))]
[ServiceRegistration(typeof(IRequestHandler<AddToFavoritesRequest, FavoritesDto>))]
[ServiceRegistration(typeof(IRequestHandler<CreateFolderRequest, FavoritesDto>))]
[ServiceRegistration(typeof(IRequestHandler<UpdateFolderRequest, FavoritesDto>))]
[ServiceRegistration(typeof(IRequestHandler<MoveToFolderRequest, FavoritesDto>))]
public class FavoritesRequestHandler : IRequestHandler<GetFavoritesRequest, FavoritesDto>,
    IRequestHandler<UpdateFavoritesRequest, FavoritesDto>, IRequestHandler<RemoveFromFavoritesRequest, FavoritesDto>,
    IRequestHandler<AddToFavoritesRequest, FavoritesDto>, IRequestHandler<CreateFolderRequest, FavoritesDto>,
    IRequestHandler<UpdateFolderRequest, FavoritesDto>, IRequestHandler<MoveToFolderRequest, FavoritesDto>
{
    private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;

    public FavoritesRequestHandler(IAuthenticatedUserInfoProvider authUserInfoProvider)
    {
        this.authUserInfoProvider = authUserInfoProvider;
    }

    public Task<FavoritesDto> Handle(GetFavoritesRequest request, CancellationToken cancellationToken)
    {
        var favoritesAccessor = GetFavoritesAccessor(true, request.StorageId);
        var f = favoritesAccessor.GetFavorites();
        return Task.FromResult(f);
    }

    /// <summary>
    /// The write loads without object properties. When the caller wants the result, LoadData runs
    /// again with true, so the returned favorites include those properties and reflect the update.
    /// </summary>
    public Task<FavoritesDto> Handle(UpdateFavoritesRequest request, CancellationToken cancellationToken)
    {
        var favoriteAccessor = GetFavoritesAccessor(false, request.StorageId);
        favoriteAccessor.UpdateFavorites(request.LastFolderId, request.Root);

        if (!request.ReturnValue)
        {
            return Task.FromResult<FavoritesDto>(null);
        }

        favoriteAccessor.LoadData(true, request.StorageId);
        var f = favoriteAccessor.GetFavorites();
        return Task.FromResult(f);
    }

    public Task<FavoritesDto> Handle(RemoveFromFavoritesRequest request, CancellationToken cancellationToken)
    {
        var favoritesAccessor = GetFavoritesAccessor(true, request.StorageId);
        favoritesAccessor.Remove(request.Ids);
        var f = favoritesAccessor.GetFavorites();
        return Task.FromResult(f);
    }

    public Task<FavoritesDto> Handle(AddToFavoritesRequest request, CancellationToken cancellationToken)
    {
        var favoritesAccessor = GetFavoritesAccessor(true, request.StorageId);
        favoritesAccessor.AddObjects(request.ObjectIds, request.FolderId);
        var f = favoritesAccessor.GetFavorites();
        return Task.FromResult(f);
    }

    public Task<FavoritesDto> Handle(CreateFolderRequest request, CancellationToken cancellationToken)
    {
        var favoritesAccessor = GetFavoritesAccessor(true, request.StorageId);
        favoritesAccessor.AddFolder(request.Id, request.Name, request.ParentId);
        var f = favoritesAccessor.GetFavorites();
        return Task.FromResult(f);
    }

    public Task<FavoritesDto> Handle(UpdateFolderRequest request, CancellationToken cancellationToken)
    {
        // With ReturnValue false, no object properties are fetched and null is returned.
        var favoritesAccessor = GetFavoritesAccessor(request.ReturnValue, request.StorageId);
        favoritesAccessor.UpdateFolder(request.Id, request.Changes);
        return Task.FromResult(request.ReturnValue ? favoritesAccessor.GetFavorites() : null);
    }

    public Task<FavoritesDto> Handle(MoveToFolderRequest request, CancellationToken cancellationToken)
    {
        var favoritesAccessor = GetFavoritesAccessor(true, request.StorageId);
        favoritesAccessor.MoveToFolder(request.Ids, request.NewParentId);
        var f = favoritesAccessor.GetFavorites();
        return Task.FromResult(f);
    }

    /// <summary>
    /// Every call gets a fresh accessor from the current authenticated user and loads it before
    /// returning. This way each handler works on that user's data for the given storage, and no
    /// handler calls the accessor before LoadData.
    /// </summary>
    private IFavoritesAccessor GetFavoritesAccessor(bool fetchObjectProps, FavoritesStorageId storageId)
    {
        var favoritesAccessor = authUserInfoProvider.GetAuthUser().As<IFavoritesAccessor>();
        favoritesAccessor.LoadData(fetchObjectProps, storageId);
        return favoritesAccessor;
    }
}
