namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
    /// <summary>
    /// Resets configuration cache.
    /// </summary>
    public interface IConfigurationCacheResetter
    {
        /// <summary>
        /// Instructs to reset the cache.
        /// </summary>
        void Reset();
    }
}
