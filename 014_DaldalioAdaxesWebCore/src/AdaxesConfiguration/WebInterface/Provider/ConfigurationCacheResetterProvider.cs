/*
 * Shares one IConfigurationCacheResetter between processes over a named IPC remoting channel. A
 * process built with a resetter calls InitServer to publish it at a fixed URI; a process built
 * with only a logger calls InitClient and then GetInstance to get a proxy to that object. The
 * constructor used decides the role, because each Init method throws InvalidOperationException
 * when called in the other role. Dispose disconnects the published resetter, if any, and
 * unregisters whichever channel was created.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
	public sealed class ConfigurationCacheResetterProvider : IConfigurationCacheResetterProvider, IDisposable
	{
		private const string ChannelName = "IpcWebUIInterop";
		private const string ChannelServer = "AdaxesWebUIInterop";
		private const string RemoteObjectUrl = "ResetConfigurationCache.rem";

		private readonly IConfigurationCacheResetter resetter;
		private IChannel channel;
		private readonly ILogger logger;

		public ConfigurationCacheResetterProvider(ILogger logger)
		{
		    if (logger == null)
		        throw new ArgumentNullException(nameof(logger));
		    this.logger = logger;
		}

		public ConfigurationCacheResetterProvider(IConfigurationCacheResetter resetter, ILogger logger)
		{
		    if (resetter == null)
		        throw new ArgumentNullException(nameof(resetter));
		    if (logger == null)
				throw new ArgumentNullException(nameof(logger));
			this.resetter = resetter;
		    this.logger = logger;
		}

		public void InitServer()
		{
			// Only an instance built with a resetter can serve, since the logger-only constructor
			// leaves nothing to publish.
			if (resetter == null)
			{
				throw new InvalidOperationException();
			}
			try
			{
				var sinkProvider = new BinaryServerFormatterSinkProvider();
				sinkProvider.TypeFilterLevel = TypeFilterLevel.Low;

				IDictionary properties = new Hashtable();

				properties["name"] = ChannelName;
				// The server listens on this port name, which must match the host part of the URL
				// built by BuildInstanceUrl for clients to reach it.
				properties["portName"] = ChannelServer;
				channel = new IpcServerChannel(properties, sinkProvider);

				ChannelServices.RegisterChannel(channel, false);

				// The cast through object lets the interface-typed field be passed as a
				// MarshalByRefObject; a resetter that does not derive from it throws
				// InvalidCastException here.
				RemotingServices.Marshal((MarshalByRefObject)(object)resetter, RemoteObjectUrl, typeof(IConfigurationCacheResetter));
			}
			catch (Exception ex)
			{
				// Any failure during setup is logged as a warning and not rethrown, so the caller
				// carries on without a published resetter.
				logger.Warning("Failed to init {0}. {1}", GetType().FullName, ex.Message);
			}
		}

		public void InitClient()
		{
			if (resetter != null)
			{
				throw new InvalidOperationException();
			}

			channel = new IpcClientChannel(ChannelName, null);
			ChannelServices.RegisterChannel(channel, false);
			// Registers the interface type at the same URL that GetInstance later passes to
			// Activator.GetObject.
			RemotingConfiguration.RegisterWellKnownClientType(typeof(IConfigurationCacheResetter), BuildInstanceUrl());
		}

		public IConfigurationCacheResetter GetInstance()
		{
			// In the server process the local resetter is returned directly, with no proxy
			// involved.
			if (resetter != null)
			{
				return resetter;
			}

			return (IConfigurationCacheResetter)Activator.GetObject(typeof(IConfigurationCacheResetter), BuildInstanceUrl());
		}

		public void Dispose()
		{
			if (resetter != null)
			{
				RemotingServices.Disconnect((MarshalByRefObject)(object)resetter);
			}

			if (channel != null)
			{
				ChannelServices.UnregisterChannel(channel);
			}
		}

		private static string BuildInstanceUrl()
		{
			return $"ipc://{ChannelServer}/{RemoteObjectUrl}";
		}
	}
}
