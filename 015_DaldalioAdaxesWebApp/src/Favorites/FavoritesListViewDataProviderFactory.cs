/*
 * Creates list view data providers for favorites requests, returning null for any other parameter
 * type. For favorites, CreateAsync gets the authenticated user's favorites operations and builds a
 * list items builder from the well-known container object. It then plugs in
 * FavoriteListItemEntityFactory and lets the favorites operations fill the builder for the
 * requested folder path with every property the fetch info needs. Finally it marks the builder
 * completed and wraps the result in a plain data provider.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.UserFavorites;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Favorites {

	[ ServiceRegistration ( typeof ( IListViewDataProviderFactory ) ) ]
	public class FavoritesListViewDataProviderFactory : ListViewDataProviderFactory {

		private readonly IDirectoryObjectProvider admObjectProvider;
		/// <summary>
		/// Called once per CreateAsync with the finished builder's result.
		/// </summary>
		private readonly Func < IListItems, PlainListViewDataProvider > plainDataProviderCreator;
		private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;

		public FavoritesListViewDataProviderFactory (
				IDirectoryObjectProvider admObjectProvider,
				Func < IListItems, PlainListViewDataProvider > plainDataProviderCreator,
				IAuthenticatedUserInfoProvider authUserInfoProvider,
				CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory
			)
			: base ( createDirectoryObjectParamsFactory ) {
			if ( admObjectProvider == null ) {
				throw new ArgumentNullException ( nameof ( admObjectProvider ) );
			}
			if ( plainDataProviderCreator == null ) {
				throw new ArgumentNullException ( nameof ( plainDataProviderCreator ) );
			}
			if ( authUserInfoProvider == null ) {
				throw new ArgumentNullException ( nameof ( authUserInfoProvider ) );
			}

			this.admObjectProvider = admObjectProvider;
			this.plainDataProviderCreator = plainDataProviderCreator;
			this.authUserInfoProvider = authUserInfoProvider;
		}
		
		public override async Task < IListViewDataProvider > CreateAsync ( CreateListViewDataProviderInfo createInfo ) {
			if ( createInfo == null ) {
				throw new ArgumentNullException ( nameof ( createInfo ) );
			}

			ListViewDataProviderParams providerParams = createInfo.ProviderParams;
			
			FavoritesListViewDataProviderParams favoritesProviderParams = providerParams as FavoritesListViewDataProviderParams;
			if ( favoritesProviderParams == null ) {
				// Other parameter types are not handled here and yield null rather than an error.
				return null;
			}
			
			IDirectoryObject currentUser = authUserInfoProvider.GetAuthUser ();
			// Obtained anew on each call; nothing is cached between calls.
			IUserFavoriteOps favoritesManager = currentUser.As < IUserFavoriteOps > ();
			ListViewItemFetchInfo fetchInfo = BuildFetchInfo ( createInfo );
			
			IListItemsBuilder listItemsBuilder = ( await admObjectProvider.GetWellKnownObjectAsync ( Models.WellKnownDirectoryObject.Container ) ).As < IListItemsBuilderFactory > ().CreateListItemsBuilder ();
			// Set before the builder is filled so the items it creates go through the favorites
			// entity factory, giving each one a name and folder path.
			listItemsBuilder.CustomEntityFactory = new FavoriteListItemEntityFactory ();

			CreateDirectoryObjectDtoParameters createDirectoryObjectParams = GetCreateDirectoryObjectParameters ( fetchInfo );
			// Passes every property the fetch info requires, so the items carry the values the
			// list view will ask for.
			favoritesManager.InitListItems ( favoritesProviderParams.FolderPath, createDirectoryObjectParams.BuildAllPropertiesToFetch ().ToArray (), listItemsBuilder );
			// The result is read only after the builder has been marked completed.
			listItemsBuilder.SetCompleted ();
			
			return plainDataProviderCreator ( listItemsBuilder.Result );
		}
		
	}
}
