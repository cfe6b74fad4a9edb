/*
 * Lazily creates one process-wide Tracer from the M365 trace settings, using double-checked
 * locking with a memory barrier so the instance is fully built before it is published. The tracer
 * is disposed when the service starts shutting down, through a handler registered together with
 * the instance.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
	internal class M365ApiTracerFactory
	{
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public static Tracer GetInstance()
		{
			if (instance == null)
			{
				lock (instanceSyncRoot)
				{
					if (instance == null)
					{
						Tracer newInstance = new Tracer(
							M365ConfigurationSettings.Instance.TraceSettings.Enabled,
							M365ConfigurationSettings.Instance.TraceSettings.OutputFilePath);
						Thread.MemoryBarrier();

						instance = newInstance;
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

		private static readonly object instanceSyncRoot = new object();
		private static Tracer instance;
	}
}
