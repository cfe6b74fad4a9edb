/*
 * Builds favorites list item entities from list item values, reading the name and folderPath
 * columns it declares as required.
 */
using System;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Favorites {

	[ ServiceRegistration ]
	public class FavoriteListItemEntityFactory : ListItemCustomEntityFactory {

		public override string[] GetRequiredColumnNames () {
			return new [] {
				"name",
				"folderPath"
			};
		}

		public override CustomListItemEntity CreateEntity ( int icon, IListItemValues itemValues ) {
			if ( itemValues == null ) {
				throw new ArgumentNullException ( nameof ( itemValues ) );
			}

			// Direct casts throw InvalidCastException if a column holds a non-string value, while
			// a null value yields a null string.
			string displayName = ( string ) itemValues.GetColumnValue ( "name" );
			string folderPath = ( string ) itemValues.GetColumnValue ( "folderPath" );

			return new FavoritesListItemEntity ( icon, displayName, folderPath );
		}
	}
}
