/*
 * Lazily creates one process-wide tracer from the Azure AD trace settings and disposes it when the
 * service shuts down.
 */
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

internal static class AzureADTracerFactory
{
    private static readonly object instanceSyncRoot = new object();

    //do not dispose
    private static Tracer instance;

    public static Tracer GetInstance()
    {
        if (instance == null)
        {
            lock (instanceSyncRoot)
            {
                // The second check under the lock lets concurrent first callers create only one
                // tracer. The barrier ensures the tracer is fully built before other threads can
                // see it through the unlocked check.
                if (instance == null)
                {
                    var tracer = new Tracer(ManagedDomainConfigurationSettings.Instance.AzureAD.Trace.Enabled, ManagedDomainConfigurationSettings.Instance.AzureAD.Trace.OutputFilePath);
                    Thread.MemoryBarrier();
                    instance = tracer;

                    // The shutdown handler is subscribed only once, at creation.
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
