/*
 * Lazily builds one process-wide SMS tracer from the smsSender trace settings, with sms.trace.txt
 * as the file name, and disposes it when the service shuts down.
 */
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Utils;

internal static class SmsSenderTracerFactory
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
					// The null-conditional passes a null trace element when the configuration has
					// no smsSender section.
					var configSettings = new TraceConfigurationSettings(SmsSenderSettingsSection.Instance?.Trace, "sms.trace.txt");
					var temp = new Tracer(configSettings.Enabled, configSettings.OutputFilePath);
					// The barrier makes the tracer's construction visible before other threads can
					// see it through the unlocked null check.
					Thread.MemoryBarrier();
					instance = temp;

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
