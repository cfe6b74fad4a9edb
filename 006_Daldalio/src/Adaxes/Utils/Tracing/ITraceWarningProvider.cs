namespace Daldalio.Adaxes.Utils.Tracing;

/// <summary>
/// Represents a trace warning provider that can be used to gather the trace
/// warnings occured during a certain request execution.
/// </summary>
internal interface ITraceWarningProvider {
	/// <summary>
	/// Gets the list of trace warnings occured by the moment this method is called
	/// </summary>
	IEnumerable<string> GetWarnings();
}
