/*
 * Lets one process publish a configuration-cache resetter and another process reach it over .NET
 * Remoting IPC. An instance built with a resetter is the server: InitServer opens the IPC server
 * channel and marshals that object at a fixed URI. An instance built with only a logger is the
 * client: InitClient registers a client channel, and GetInstance then returns a proxy. Dispose
 * undoes the registrations.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
	using System;
	using System.Runtime.Remoting;
	using System.Runtime.Remoting.Channels;
	using System.Runtime.Remoting.Channels.Ipc;
	using Daldalio.Adaxes.Web.Common.Utils;
	using Daldalio.Remoting.Channels;

	public sealed class ConfigurationCacheResetterProvider : IConfigurationCacheResetterProvider, IDisposable
  {
    private const string ChannelName = "IpcWebUIInterop";
    private const string ChannelServer = "AdaxesWebUIInterop";
    private const string RemoteObjectUrl = "ResetConfigurationCache.rem";

		/// <summary>
		/// Set only on the server side. InitServer, InitClient, GetInstance and Dispose all check
		/// whether it is set to tell the two roles apart.
		/// </summary>
		private IConfigurationCacheResetter resetter;

    private IChannel channel;
    private ILogger logger;


    public ConfigurationCacheResetterProvider(ILogger logger)
    {
      if (logger == null)
        throw new ArgumentNullException("logger");

      this.logger = logger;
    }

    public ConfigurationCacheResetterProvider(IConfigurationCacheResetter resetter, ILogger logger)
    {
      if (resetter == null)
        throw new ArgumentNullException("resetter");
      if (logger == null)
        throw new ArgumentNullException("logger");

      this.resetter = resetter;
      this.logger = logger;
    }


    public void InitServer()
    {
    	if (resetter == null)
    		throw new InvalidOperationException();

      // The resetter must derive from MarshalByRefObject or the cast fails. Any failure here is
      // logged as a warning and not rethrown, so the caller keeps running without a published
      // object.
      try
      {
        channel = new IpcServerChannel(ChannelName, ChannelServer);
        ChannelServices.RegisterChannel(channel, true);
				RemotingServices.Marshal((MarshalByRefObject)resetter, RemoteObjectUrl, typeof(IConfigurationCacheResetter));
      }
      catch (Exception e)
      {
      	logger.Warning("Failed to init {0}. {1}", GetType().FullName, e.Message);
      }
    }

    public void InitClient()
    {
    	if (resetter != null)
    		throw new InvalidOperationException();

      channel = new IpcClientChannel(ChannelName, null);
      ChannelServices.RegisterChannel(channel, true);
      RemotingConfiguration.RegisterWellKnownServiceType(typeof(IConfigurationCacheResetter), BuildInstanceUrl(), WellKnownObjectMode.Singleton);
    }


    public IConfigurationCacheResetter GetInstance()
    {
    	if (resetter != null)
    		return resetter;

    	return (IConfigurationCacheResetter)Activator.GetObject(typeof(IConfigurationCacheResetter), BuildInstanceUrl());
    }


    public void Dispose()
    {
			if (resetter != null)
				RemotingServices.Disconnect((MarshalByRefObject)resetter);

    	if (channel != null)
			ChannelServices.UnregisterChannel(channel);
    }


    /// <summary>
    /// Must match ChannelServer and RemoteObjectUrl, because the client connects to this literal
    /// while the server publishes under those constants.
    /// </summary>
    private static string BuildInstanceUrl()
    {
      return "ipc://AdaxesWebUIInterop/ResetConfigurationCache.rem";
    }
  }
}
