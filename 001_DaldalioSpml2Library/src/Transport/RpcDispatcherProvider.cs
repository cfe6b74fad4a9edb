using System;
using Daldalio.Spml2Library.Configuration;
using System.Configuration;
using System.Globalization;
using Daldalio.Spml2Library.Resources;

namespace Daldalio.Spml2Library.Transport
{
    /// <summary>
    /// Provides access to the instance of provider side dispatcher.
    /// </summary>
    public sealed class RpcDispatcherProvider
    {
        // Prevent instantiation.
        private RpcDispatcherProvider()
        {
            // A configured dispatcher is used only when the provider, dispatcher and type elements
            // are all present. Otherwise the SOAP dispatcher is the default.
            if (SpmlSettingsSection.ReadOnlyInstance.Provider != null &&
                    SpmlSettingsSection.ReadOnlyInstance.Provider.Dispatcher != null &&
                    SpmlSettingsSection.ReadOnlyInstance.Provider.Dispatcher.Type != null)
            {
                InitObjectElement dispatcherConfig =
                    SpmlSettingsSection.ReadOnlyInstance.Provider.Dispatcher;
                try
                {
                    // The cast fails when the configured type does not implement IRpcDispatcher.
                    // That failure is turned into a configuration error below.
                    dispatcher = (IRpcDispatcher)
                        ConfigurableObjectFactory.CreateObject(
                            dispatcherConfig);
                }
                catch (InvalidCastException ex)
                {
                    // The configured dispatcher type does not implement
                    // the dispatcher interface, which is a configuration problem.
                    throw new ConfigurationErrorsException(
                        String.Format(CultureInfo.CurrentCulture,
                            Strings.ErrorTypeNotImplInterface,
                            dispatcherConfig.Type.AssemblyQualifiedName,
                            typeof(IRpcDispatcher).AssemblyQualifiedName),
                        ex);
                }
            }
            else
            {
                SpmlViaSoapDispatcher dispatcher = new SpmlViaSoapDispatcher();
                this.dispatcher = dispatcher;
            }
        }

        /// <summary>
        /// Provides access to a single instance of
        /// <see cref="IRpcDispatcher"/>.
        /// </summary>
        /// <value>A <see cref="RpcDispatcherProvider"/> instance.</value>
        public static RpcDispatcherProvider Instance
        {
            get
            {
                // In this double-checked lock, the inner check stops two threads that both saw
                // null from each creating a provider.
                if (instance == null)
                {
                    lock (instanceSyncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new RpcDispatcherProvider();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Gets regular RPC dispatcher instance.
        /// </summary>
        /// <value>The regular RPC dispatcher instance
        /// from Web Configuration settings.
        /// </value>
        public IRpcDispatcher Dispatcher
        {
            get { return dispatcher; }
        }

        /// <summary>
        /// This is assigned once in the private constructor, so all callers share one dispatcher.
        /// </summary>
        private readonly IRpcDispatcher dispatcher;

        private static RpcDispatcherProvider instance;

        private static readonly object instanceSyncRoot = new object();
    }
}
