namespace Daldalio.Adaxes.Web.Favorites.Controls {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Web.Common.Controls.GridView;

	/// <summary>
	/// Read-only copy of an FavoritesGridView control.
	/// </summary>
	public class FavoritesCollectGridView : CollectDirectoryGridViewBase, IFavoritesGridView {

		#region Fields

		private readonly ReadOnlyCollection<string> targetFavoriteContainerPath;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of FavoritesCollectGridView control
		/// </summary>
		/// <param name="prototype">copy source</param>
		/// <exception cref="ArgumentNullException"><paramref name="prototype"/> cannot be null.</exception>
		public FavoritesCollectGridView(IFavoritesGridView prototype)
			: base(prototype) {
			// The base constructor runs before this check, so a null prototype reaches base first.
			if (prototype == null) {
				throw new ArgumentNullException("prototype");
			}
			// The path is copied into a new list, so later changes to the prototype's path do not
			// affect this read-only copy.
			targetFavoriteContainerPath =
				new List<string>(prototype.TargetFavoriteContainerPath).AsReadOnly();
		}

		#endregion

		#region Properties

		/// <summary>
		/// The returned list is read-only; attempts to modify it throw.
		/// </summary>
		public IList<string> TargetFavoriteContainerPath {
			get { return targetFavoriteContainerPath; }
		}

		#endregion
	}
}
