namespace Daldalio.Adaxes.Utils.Tracing;

/// <summary>
/// An entity able to trace a trace record, contains information about tracing a trace record
/// </summary>
internal interface ITracer {
	/// <summary>
	/// Traces a record
	/// </summary>
	/// <param name="record">a record to trace</param>
	void WriteRecord(TraceRecord record);
}
