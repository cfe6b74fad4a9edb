/*
 * Abstract local log database provider: subclasses expose the database file path and return the
 * records added after a given time.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Logging
{
    public abstract class LocalDBAccessProvider: DBAccessProvider, ILocalDBAccessProvider
    {
        public abstract string DatabaseFilePath { get; }

        public abstract IList<AdmLogRecord> GetRecordsAddedAfter(DateTime dateTime);
    }
}
