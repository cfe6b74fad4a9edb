/*
 * Performs one-time start-up for the web interface, subscribing an event log listener and setting
 * the default configuration set from configuration. Shutdown undoes it and raises ApplicationEnd.
 * Init may be called repeatedly and from several threads, and after Shutdown a later Init runs
 * again.
 */
using System;
using System.Threading;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web
{
    /// <summary>
    /// Initializes the Web Interface.
    /// </summary>
    public static class Initializer
    {
        private static EventLogListener listener;
        private static bool initialized;
        private static readonly object syncRoot = new object();

        /// <summary>
        /// Occurs when the Web Interface application is shut down.
        /// </summary>
        public static event EventHandler ApplicationEnd;
        
        /// <summary>
        /// Initializes the Web Interface settings.
        /// </summary>
        public static void Init()
        {
            // Unlocked fast path; the flag is checked again under the lock, so only one thread
            // does the setup.
            if (initialized)
            {
                return;
            }
            lock (syncRoot)
            {
                if (!initialized)
                {
                    if (listener == null)
                    {
                        listener = new EventLogListener("Adaxes Web UI");
                        listener.Subscribe();
                    }

                    // Sets the default configuration set of the Adaxes namespace.
                    AdmObjectFactory.AdaxesNamespace.DefaultConfigurationSet = WebInterfaceSection.ReadOnlyInstance.ConfigurationSetId;
                    // The barrier keeps the setup writes from becoming visible after the flag, so
                    // a thread taking the fast path finds them done.
                    Thread.MemoryBarrier();
                    initialized = true;
                }
            }
        }

        public static void Shutdown()
        {
            lock (syncRoot)
            {
                if (listener != null)
                {
                    listener.Unsubscribe();
                    listener = null;
                }

                Thread.MemoryBarrier();
                initialized = false;
                
                // Handlers run while the lock is still held, and they receive a null sender.
                OnApplicationEnd(EventArgs.Empty);
            }
        }

        private static void OnApplicationEnd(EventArgs e)
        {
            // Copying to a local keeps a handler that is removed between the check and the call
            // from causing a null reference.
            var h = ApplicationEnd;
            if (h != null)
            {
                h(null, e);
            }
        }
    }
}
