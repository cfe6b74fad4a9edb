/*
 * Lazily creates the single SMTP tracer with double-checked locking from
 * SmtpConfigurationSettings, and disposes it when the service shuts down.
 */
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Utils;

internal class SmtpTracerFactory
{
	private static readonly object instanceSyncRoot = new object();
	private static Tracer instance;

	public static Tracer GetInstance()
	{
		if (instance == null)
		{
			lock (instanceSyncRoot)
			{
				if (instance == null)
				{
					Tracer temp = new Tracer(SmtpConfigurationSettings.Instance.TraceSettings.Enabled,
						SmtpConfigurationSettings.Instance.TraceSettings.OutputFilePath);
					Thread.MemoryBarrier();
					instance = temp;

					// Subscribes inside the lock on the branch that runs only for the first
					// creation, so the handler is attached once.
					Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;
				}
			}
		}
		return instance;
	}

	private static void Initializer_ServiceShuttingDown(object sender, System.EventArgs e)
	{
		instance.Dispose();
	}

}
