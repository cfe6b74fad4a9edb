namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
    /// <summary>
    /// Provides access to the <see cref="IConfigurationCacheResetter" /> instance.
    /// </summary>
    public interface IConfigurationCacheResetterProvider
    {
        /// <summary>
        /// Performs server-side initialization.
        /// </summary>
        void InitServer();

        /// <summary>
        /// Performs client-side initialization.
        /// </summary>
        void InitClient();

        /// <summary>
        /// Retrieves an instance of resetter.
        /// </summary>
        IConfigurationCacheResetter GetInstance();
    }
}
