namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Provide access to <see cref="IAdmFavorites"/> for favorites storages of specified type (ewual to specified user).
	/// </summary>
	public interface IUserFavorites
	{
		/// <summary>
		/// Gets the <see cref="IAdmFavorites"/> with specified ID.
		/// </summary>
		/// <param name="storageId">Favorites storage id.</param>
		/// <returns>Favorites.</returns>
		IAdmFavorites GetFavorites(FavoritesStorageId storageId);
	}
}
