using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;

using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
	/// <summary>
	/// Provides a mechanism to reset Adaxes Web UI configuration cache.
	/// </summary>
	public sealed class ConfigurationCacheResetterProvider : IConfigurationCacheResetterProvider, IDisposable
	{
		/// <summary>
		/// Server and client must use the same ChannelServer and RemoteObjectUrl, because the
		/// client builds its URL from them alone.
		/// </summary>
		private const string ChannelName = "IpcWebUIInterop";
		private const string ChannelServer = "AdaxesWebUIInterop";
		private const string RemoteObjectUrl = "ResetConfigurationCache.rem";

		private IConfigurationCacheResetter resetter;
		private IChannel channel;
		private ILogger logger;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationCacheResetterProvider"/> class with the default settings.
		/// </summary>
		/// <param name="logger">Logger used to log a warning message if loading of the configuration causes an error.</param>
		public ConfigurationCacheResetterProvider(ILogger logger)
		{
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}

			this.logger = logger;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationCacheResetterProvider"/> class with
		/// the specified <paramref name="resetter"/> to reset configuration.
		/// </summary>
		/// <param name="resetter">Configuration resetter used to reset configuration of the Web UI.</param>
		/// <param name="logger">Logger used to log a warning message if loading of the configuration causes an error.</param>
		public ConfigurationCacheResetterProvider(IConfigurationCacheResetter resetter, ILogger logger)
		{
			if (resetter == null)
			{
				throw new ArgumentNullException("resetter");
			}
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}
			
			this.resetter = resetter;
			this.logger = logger;
		}

		/// <inheritdoc />
		public void InitServer()
		{
			// Only an instance built with a resetter can act as server. The logger-only
			// constructor leaves resetter null.
			if (resetter == null)
			{
				throw new InvalidOperationException();
			}
			
			try
			{
				BinaryServerFormatterSinkProvider serverSinkProvider = new BinaryServerFormatterSinkProvider();
				serverSinkProvider.TypeFilterLevel = TypeFilterLevel.Low;
				IDictionary props = new Hashtable();
				props["name"] = ChannelName;
				props["portName"] = ChannelServer;

				this.channel = new IpcServerChannel(props, serverSinkProvider);
				ChannelServices.RegisterChannel(this.channel, false);
				// The cast requires the resetter to derive from MarshalByRefObject. If it does
				// not, the cast throws and the catch below only logs it.
				RemotingServices.Marshal((MarshalByRefObject)this.resetter, RemoteObjectUrl, typeof(IConfigurationCacheResetter));
			}
			catch (Exception ex)
			{
				// Every failure is logged and swallowed, including registering a channel name that
				// is already registered in this process. The caller then carries on without a
				// server.
				this.logger.Warning("Failed to init {0}. {1}", this.GetType().FullName, ex.Message);
			}
		}

		/// <inheritdoc />
		public void InitClient()
		{
			// Client mode is only for instances without a local resetter. A server-side instance
			// serves its own object instead.
			if (this.resetter != null)
			{
				throw new InvalidOperationException();
			}
			
			// Unlike InitServer, failures here are not caught and reach the caller.
			this.channel = new IpcClientChannel(ChannelName, null);
			ChannelServices.RegisterChannel(this.channel, false);
			RemotingConfiguration.RegisterWellKnownClientType(typeof(IConfigurationCacheResetter), BuildInstanceUrl());
		}

		/// <inheritdoc />
		public IConfigurationCacheResetter GetInstance()
		{
			// With a local resetter, the in-process object is returned directly. Otherwise a proxy
			// for the URL is created; no call reaches the server until a member is invoked, so an
			// unreachable server only shows up then.
			if (this.resetter != null)
			{
				return this.resetter;
			}

			return (IConfigurationCacheResetter)Activator.GetObject(typeof(IConfigurationCacheResetter), BuildInstanceUrl());
		}

		/// <inheritdoc />
		public void Dispose()
		{
			if (this.resetter != null)
			{
				// The object is disconnected before the channel is unregistered, so it stops being
				// served first.
				RemotingServices.Disconnect((MarshalByRefObject)this.resetter);
			}
			if (this.channel != null)
			{
				ChannelServices.UnregisterChannel(channel);
			}
		}

		private static string BuildInstanceUrl()
		{
			return string.Format("ipc://{0}/{1}", ChannelServer, RemoteObjectUrl);
		}
	}
}
