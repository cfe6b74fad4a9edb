using System;
using System.IO;

namespace Daldalio.Adaxes.Utils.Tracing
{
	/// <summary>
	/// Trace adaxes command pipeline events
	/// </summary>
	sealed class Tracer : ITracer, IDisposable
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of Tracer class
		/// </summary>
		/// <param name="outputFilePath">the full path to the trace file</param>
		public Tracer(bool enabled, string outputFilePath)
		{
			// When the file cannot be opened the failure is logged and the tracer stays disabled,
			// so WriteRecord does nothing.
			if (enabled)
			{
				try
				{
					// Opens the file in append mode, so traces from earlier runs are kept.
					writer = new StreamWriter(outputFilePath, true);
					this.enabled = true;
				}
				catch (Exception ex)
				{
					Logger.Log(Daldalio.Adaxes.Utils.LogEvents.L2509_TraceFileCannotBeCreated, outputFilePath, new Daldalio.Adaxes.Utils.SystemLog.LogMessageOptions() { Exception = ex });
				}
			}
		}

		#endregion

		#region IDisposable

		public void Dispose()
		{
			// Dispose takes the same lock as WriteRecord so the writer is never closed during a
			// write.
			lock (syncRoot)
			{
				if (writer != null)
				{
					writer.Dispose();
				}
			}
		}

		#endregion

		#region ITracer

		public void WriteRecord(TraceRecord record)
		{
			if (enabled)
			{
				lock (syncRoot)
				{
					try
					{
						// Flushing after each record keeps the file complete if the process ends
						// suddenly. Write errors are swallowed, so tracing never breaks the traced
						// operation.
						writer.WriteLine(record.ToString());
						writer.Flush();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		#endregion

		readonly bool enabled;
		readonly StreamWriter writer;
		readonly object syncRoot = new object();
	}
}
