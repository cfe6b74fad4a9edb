using System;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// This interface is used for resolving references to log records of a logging service.
	/// Used for deserialization/serialization of logging service.
	/// </summary>
	public interface ILogRecordDataFetcher
	{
		/// <summary>
		/// Resolves a log record reference by its integer identifier into its execution log.
		/// </summary>
		IAdmExecutionLogEntryCollection LoadExecutionLog(int logRecordId);
		string[] LoadOperationTypes(int logRecordId);
	}

	/// <summary>
	/// This interface is used for resolving references to log records of a logging service.
	/// Used for deserialization/serialization of logging service.
	/// '2' version for interoperability with remoting
	/// </summary>
	public interface ILogRecordDataFetcher2 : ILogRecordDataFetcher
	{
		IAdmExecutionLogEntryCollection LoadExecutionLog(Guid logRecordId);
		string[] LoadOperationTypes(Guid logRecordId);
		/// <summary>
		/// Distinct ping name so remoting callers can probe this interface without clashing with
		/// other ping methods.
		/// </summary>
		void PingILogRecordDataFetcher2();
	}
}
