/*
 * Lazily creates one shared Tracer from the Exchange PowerShell trace settings. Double-checked
 * locking ensures that concurrent first calls build it only once. The tracer is disposed when the
 * service raises ServiceShuttingDown.
 */
using System;
using System.Threading;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	static class ExchangePowerShellTracerFactory
	{
		private static readonly object instanceSyncRoot = new();
		private static Tracer instance;

		public static Tracer GetInstance()
		{
			if (instance == null)
			{
				lock (instanceSyncRoot)
				{
					if (instance == null)
					{
						var settings = ExchangeConfigurationSettings.Instance.PowerShellSettings.TraceSettings;
						var newInstance = new Tracer(settings.Enabled, settings.OutputFilePath);

						// The barrier makes the constructed tracer visible before its reference is
						// assigned, so threads reading instance outside the lock never see a
						// partly built object.
						Thread.MemoryBarrier();
						instance = newInstance;

						// The handler is attached only on the creation path, so it is added once.
						Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;
					}
				}
			}

			return instance;
		}

		private static void Initializer_ServiceShuttingDown(object sender, EventArgs e)
		{
			// The handler is attached only after instance is assigned, so instance is non-null
			// here.
			instance.Dispose();
		}
	}
}
