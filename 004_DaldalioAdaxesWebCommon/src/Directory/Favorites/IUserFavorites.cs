namespace Daldalio.Adaxes.Web.Common.Directory.Favorites
{
    /// <summary>
    /// Provides access to the methods which extend classes implementing this interface
    /// with favourites manipulation methods
    /// </summary>
    public interface IUserFavorites
    {
        /// <summary>
        /// Gets favorites manager.
        /// </summary>
        IFavoritesManager GetFavoritesManager();
    }
}
