/*
 * Log database access for a local file, plus records added after a time.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Logging;

public interface ILocalDBAccessProvider : IDBAccessProvider
{
	string DatabaseFilePath { get; }

	IList<AdmLogRecord> GetRecordsAddedAfter(DateTime dateTime);
}
