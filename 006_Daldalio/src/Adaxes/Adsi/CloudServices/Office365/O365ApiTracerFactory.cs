/*
 * Lazily creates a single Tracer, configured from the trace settings in O365ConfigurationSettings,
 * and hands the same instance to every caller. Double-checked locking on instanceSyncRoot builds
 * it once, and that first creation subscribes to the service shutdown event, whose handler
 * disposes the tracer.
 */
using System;
using System.Threading;

using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Returns tracer for O365 API calls.
    /// Shares the same tracer instance,
    /// as tracing configuration does not change at run time.
    /// </summary>
    internal class O365ApiTracerFactory
    {
        private static Tracer instance;
        private static readonly object instanceSyncRoot = new object();


        public static Tracer GetInstance()
        {
            if (instance == null)
            {
                lock (instanceSyncRoot)
                {
                    if (instance == null)
                    {
                        Tracer tracer = new Tracer(O365ConfigurationSettings.Instance.TraceSettings.Enabled, O365ConfigurationSettings.Instance.TraceSettings.OutputFilePath);
                        // Keeps the tracer's construction from being reordered after its
                        // assignment, so a thread reading instance outside the lock never gets a
                        // partly built object.
                        Thread.MemoryBarrier();
                        instance = tracer;
                        Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;
                    }
                }
            }

            return instance;
        }


        private static void Initializer_ServiceShuttingDown(object sender, EventArgs e)
        {
            instance.Dispose();
        }
    }
}
