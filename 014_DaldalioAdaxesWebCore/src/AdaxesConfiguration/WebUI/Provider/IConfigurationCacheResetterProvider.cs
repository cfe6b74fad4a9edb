namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
	/// <summary>
	/// Provides an instance of IConfigurationCacheResetter.
	/// It should be the same instance as returned by IWebUIConfigurationProvider.
	/// </summary>
	/// <remarks>
	/// If it's server app, server has to initialize provider by calling
	/// IConfigurationCacheResetterProvider.InitServer method before the first using.
	/// </remarks>
	public interface IConfigurationCacheResetterProvider
	{
		/// <summary>
		/// Server should initialize the provider with its own instance.
		/// Server will return this instance by IConfigurationCacheResetterProvider.
		/// </summary>
		void InitServer();

		/// <summary>
		/// Creates an instance of IConfigurationCacheResetter and initializes
		/// provider with this instance. Next time provider will return it.
		/// </summary>
		void InitClient();

		/// <summary>
		/// Gets the configuration cache resetter, initialized by server (InitServer)
		/// or client itselft (InitClient).
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// IWebUIConfigurationProvider instance for this instance of
		/// IConfigurationCacheResetter has not been initialized yet
		/// (IConfigurationCacheResetterProvider.InitXxx method has not been called).
		/// </exception>
		IConfigurationCacheResetter GetInstance();
	}
}
