/*
 * Read and write access to the log database: records and execution logs by record ID, paged
 * searches, inserts and date-based removal.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Logging;

public interface IDBAccessProvider
{
	void CanWriteToDatabase();

	IAdmExecutionLogEntryCollection GetExecutionLog(Guid logRecordId);

	string[] GetOperationTypes(Guid logRecordId);

	AdmLogRecord GetLogRecord(Guid logRecordId);

	int GetRecordCount(SearchParams requestParams);

	/// <summary>
	/// Record and page counts take the same search parameters that GetRecords pages through.
	/// </summary>
	int GetPageCount(SearchParams requestParams);

	IList<AdmLogRecord> GetRecords(SearchParams requestParams, int pageIndex);

	void Insert(AdmLogRecord record);

	void Insert(IList<AdmLogRecord> records);

	void Remove(DateTime thresholdDate);
}
