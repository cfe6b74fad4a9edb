using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Logging;

/// <summary>
/// Base class for database providers.
/// </summary>
public abstract class DBAccessProvider : IDBAccessProvider, ILogRecordDataFetcher2, ILogRecordDataFetcher
{
	/// <summary>
	/// Table names shared by every provider; ExternalDBAccessProvider checks for the same names as
	/// literals before creating tables, so a rename must change both places.
	/// </summary>
	public const string InitiatorsTable = "Initiators";

	public const string OperationsTable = "Operations";

	public const string TargetObjectsTable = "TargetObjects";

	public const string OperationTypesTable = "OperationTypes";

	public const string Operations2OperationTypesTable = "Operations2OperationTypes";

	protected const string Asc = "ASC";

	protected const string Desc = "DESC";

	/// <summary>
	/// The three caches map log values to database row ids so repeated initiators, target objects
	/// and operation types skip a lookup query; Remove clears them all, since deleted rows would
	/// leave stale ids behind.
	/// </summary>
	private readonly InitiatorCacheContainer initiatorsCache = new InitiatorCacheContainer();

	private readonly String2GuidCacheContainer operationTypesCache = new String2GuidCacheContainer();

	private readonly TargetObjectCacheContainer targetObjectCache = new TargetObjectCacheContainer();

	/// <summary>
	/// Check if it is possible to write to the database.
	/// </summary>
	/// <exception cref="AdmLoggingException">Writing operation is not available.</exception>
	public abstract void CanWriteToDatabase();

	/// <summary>
	/// Gets the execution log.
	/// </summary>
	/// <param name="logRecordId">The log record id.</param>
	/// <returns>Execution log.</returns>
	public abstract IAdmExecutionLogEntryCollection GetExecutionLog(Guid logRecordId);

	/// <summary>
	/// Gets the type of the operation.
	/// </summary>
	/// <param name="logRecordId">The log record id.</param>
	/// <returns>Operation type names array.</returns>
	public abstract string[] GetOperationTypes(Guid logRecordId);

	/// <summary>
	/// Gets the log record.
	/// </summary>
	/// <param name="logRecordId">The log record id.</param>
	/// <returns>The log record.</returns>
	public abstract AdmLogRecord GetLogRecord(Guid logRecordId);

	/// <summary>
	/// Gets the number of entries matching specified search paramenters.
	/// </summary>
	/// <param name="requestParams">The request params.</param>
	/// <returns>Count of entries in database.</returns>
	public abstract int GetRecordCount(SearchParams requestParams);

	/// <summary>
	/// Gets the requested records from database.
	/// </summary>
	/// <param name="requestParams">The request params.</param>
	/// <param name="pageIndex">Page index.</param>
	/// <returns>
	/// The list of log records.
	/// </returns>
	public abstract IList<AdmLogRecord> GetRecords(SearchParams requestParams, int pageIndex);

	/// <summary>
	/// Inserts specified log record.
	/// </summary>
	/// <param name="record">The record.</param>
	public abstract void Insert(AdmLogRecord record);

	/// <summary>
	/// Inserts specified log record.
	/// </summary>
	/// <param name="records">The records to insert into database.</param>
	public abstract void Insert(IList<AdmLogRecord> records);

	/// <summary>
	/// Gets the page count.
	/// </summary>
	/// <param name="requestParams">The request params.</param>
	/// <returns>The number of pages with requested page size.</returns>
	public int GetPageCount(SearchParams requestParams)
	{
		// Page count is the ceiling of records over page size; a page size of zero or less means
		// no paging, so everything fits on one page.
		if (requestParams == null)
		{
			throw new ArgumentNullException("requestParams");
		}
		if (requestParams.PageSize <= 0)
		{
			return 1;
		}
		int recordCount = GetRecordCount(requestParams);
		// No records gives zero pages rather than one empty page.
		if (recordCount == 0)
		{
			return 0;
		}
		if (recordCount < requestParams.PageSize)
		{
			return 1;
		}
		// Example: 1001 records with page size 100 give 10 full pages plus a remainder of 1, so 11
		// pages.
		int pageCount = recordCount / requestParams.PageSize;
		if (recordCount % requestParams.PageSize > 0)
		{
			pageCount++;
		}
		return pageCount;
	}

	/// <summary>
	/// Inserts the specified log record.
	/// </summary>
	/// <param name="queryExecutor">The query executor.</param>
	/// <param name="record">The record to be inserted.</param>
	/// <returns>ID of the inserted record.</returns>
	protected abstract Guid InsertRecord(ISqlQueryExecutor queryExecutor, AdmLogRecord record, Guid initiatorId, Guid targetObjectId);

	/// <summary>
	/// Lookup, update and insert hooks that the Ensure* methods combine into an insert-or-update on
	/// each lookup table.
	/// </summary>
	protected abstract bool TryGetInitiatorId(ISqlQueryExecutor queryExecutor, AdmInitiator initiator, out Guid initiatorId);

	protected abstract void UpdateInitiator(ISqlQueryExecutor queryExecutor, AdmInitiator initiator, Guid initiatorId);

	protected abstract Guid InsertInitiator(ISqlQueryExecutor queryExecutor, AdmInitiator initiator);

	protected abstract bool TryGetTargetObjectId(ISqlQueryExecutor queryExecutor, AdmLogRecord record, out Guid targetObjectId);

	protected abstract void UpdateTargetObject(ISqlQueryExecutor queryExecutor, AdmLogRecord record, Guid targetObjectId);

	protected abstract Guid InsertTargetObject(ISqlQueryExecutor queryExecutor, AdmLogRecord record);

	protected abstract bool TryGetOperationTypeId(ISqlQueryExecutor queryExecutor, string operationTypeName, out Guid operationTypeId);

	protected abstract Guid InsertOperationType(ISqlQueryExecutor queryExecutor, string operationTypeName);

	protected abstract void InsertOperation2OperationTypeLink(ISqlQueryExecutor queryExecutor, Guid operationId, Guid operationTypeId);

	/// <summary>
	/// Removes all log records with DateTime less than the specified one.
	/// </summary>
	/// <param name="thresholdDate">The threshold date.</param>
	public virtual void Remove(DateTime thresholdDate)
	{
		// The derived provider deletes old rows; clearing here drops cached ids that may point at
		// rows it removed.
		initiatorsCache.Clear();
		operationTypesCache.Clear();
		targetObjectCache.Clear();
	}

	/// <summary>
	/// Gets the execution log.
	/// </summary>
	/// <param name="logRecordId">The log record id.</param>
	/// <returns>
	/// Execution log.
	/// </returns>
	public IAdmExecutionLogEntryCollection LoadExecutionLog(int logRecordId)
	{
		// Integer record ids are not supported by this provider; only the Guid overloads return
		// data.
		throw new NotSupportedException();
	}

	/// <summary>
	/// Gets the type of the operation.
	/// </summary>
	/// <param name="logRecordId">The log record id.</param>
	/// <returns>Operation type names array.</returns>
	public string[] LoadOperationTypes(int logRecordId)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Gets the execution log.
	/// </summary>
	/// <param name="logRecordId">The log record id.</param>
	/// <returns>
	/// Execution log.
	/// </returns>
	public IAdmExecutionLogEntryCollection LoadExecutionLog(Guid logRecordId)
	{
		return GetExecutionLog(logRecordId);
	}

	/// <summary>
	/// Gets the type of the operation.
	/// </summary>
	/// <param name="logRecordId">The log record id.</param>
	/// <returns>Operation type names array.</returns>
	public string[] LoadOperationTypes(Guid logRecordId)
	{
		return GetOperationTypes(logRecordId);
	}

	/// <summary>
	/// Used by client when it needs to check if this provider (ILogRecordDataFetcher2) is alive and can accept requests to load data
	/// </summary>
	public void PingILogRecordDataFetcher2()
	{
	}

	/// <summary>
	/// Inserts the specified log record.
	/// </summary>
	/// <param name="queryExecutor">The query executor.</param>
	/// <param name="record">The record to be inserted.</param>
	protected void InsertRecord(ISqlQueryExecutor queryExecutor, AdmLogRecord record)
	{
		if (queryExecutor == null)
		{
			throw new ArgumentNullException("queryExecutor");
		}
		if (record == null)
		{
			throw new ArgumentNullException("record");
		}
		Guid initiatorId;
		// Order matters: the initiator and target object ids must exist before the operation row
		// that refers to them, and the operation id must exist before its type links.
		AdmInitiator initiator = (AdmInitiator)record.Initiator;
		if (!initiatorsCache.TryGetInitiatorId(initiator, out initiatorId))
		{
			initiatorId = EnsureInitiatorInserted(queryExecutor, initiator);
			initiatorsCache.SetInitiatorId(initiator, initiatorId);
		}
		Guid targetObjectId;
		if (!targetObjectCache.TryGetTargetObjectId(record.TargetObjectGuidInternal, out targetObjectId))
		{
			targetObjectId = EnsureTargetObjectInserted(queryExecutor, record);
			// Records with an empty target object Guid are never cached, since every such record
			// gets its own new target object row.
			if (record.TargetObjectGuidInternal != Guid.Empty)
			{
				targetObjectCache.SetTargetObjectGuid(record.TargetObjectGuidInternal, targetObjectId);
			}
		}
		Guid operationId = InsertRecord(queryExecutor, record, initiatorId, targetObjectId);
		InsertOperationTypes(queryExecutor, operationId, (string[])record.GetOperationTypes());
	}

	/// <summary>
	/// Ensures the initiator is inserted.
	/// </summary>
	/// <param name="queryExecutor">The query executor.</param>
	/// <param name="initiator">The initiator.</param>
	/// <returns>Inserted initiator's id.</returns>
	protected Guid EnsureInitiatorInserted(ISqlQueryExecutor queryExecutor, AdmInitiator initiator)
	{
		if (queryExecutor == null)
		{
			throw new ArgumentNullException("queryExecutor");
		}
		if (initiator == null)
		{
			throw new ArgumentNullException("initiator");
		}
		Guid initiatorId;
		// An initiator found in the database is updated as well, so newer details from the current
		// record replace the stored ones.
		if (TryGetInitiatorId(queryExecutor, initiator, out initiatorId))
		{
			UpdateInitiator(queryExecutor, initiator, initiatorId);
			return initiatorId;
		}
		return InsertInitiator(queryExecutor, initiator);
	}

	/// <summary>
	/// Ensures the target object inserted.
	/// </summary>
	/// <param name="queryExecutor">The query executor.</param>
	/// <param name="record">The log record.</param>
	/// <returns>Inserted target object's id.</returns>
	private Guid EnsureTargetObjectInserted(ISqlQueryExecutor queryExecutor, AdmLogRecord record)
	{
		if (queryExecutor == null)
		{
			throw new ArgumentNullException("queryExecutor");
		}
		if (record == null)
		{
			throw new ArgumentNullException("record");
		}
		// An empty Guid cannot identify an existing row, so a new target object is always
		// inserted.
		if (record.TargetObjectGuidInternal == Guid.Empty)
		{
			return InsertTargetObject(queryExecutor, record);
		}
		Guid targetObjectId;
		if (TryGetTargetObjectId(queryExecutor, record, out targetObjectId))
		{
			UpdateTargetObject(queryExecutor, record, targetObjectId);
			return targetObjectId;
		}
		return InsertTargetObject(queryExecutor, record);
	}

	/// <summary>
	/// Inserts the operation types.
	/// </summary>
	/// <param name="queryExecutor">The query executor.</param>
	/// <param name="operationId">The operation id.</param>
	/// <param name="operationTypeNames">The operation type names.</param>
	private void InsertOperationTypes(ISqlQueryExecutor queryExecutor, Guid operationId, string[] operationTypeNames)
	{
		if (operationTypeNames == null)
		{
			return;
		}
		foreach (string operationTypeName in operationTypeNames)
		{
			Guid operationTypeId;
			if (!operationTypesCache.TryGetValue(operationTypeName, out operationTypeId))
			{
				operationTypeId = EnsureOperationTypeInserted(queryExecutor, operationTypeName);
				operationTypesCache.SetValue(operationTypeName, operationTypeId);
			}
			// One link row is written per type name; a name repeated in the array yields repeated
			// links to the same type id.
			InsertOperation2OperationTypeLink(queryExecutor, operationId, operationTypeId);
		}
	}

	private Guid EnsureOperationTypeInserted(ISqlQueryExecutor queryExecutor, string operationTypeName)
	{
		Guid operationTypeId;
		if (TryGetOperationTypeId(queryExecutor, operationTypeName, out operationTypeId))
		{
			return operationTypeId;
		}
		return InsertOperationType(queryExecutor, operationTypeName);
	}

	/// <summary>
	/// Thread-safe cache limited by a full clear: once it holds more than 500 entries the next
	/// insert empties it, which is cheaper than tracking least-recent use.
	/// </summary>
	protected sealed class String2GuidCacheContainer
	{
		private const int maxCacheSize = 500;

		private readonly Dictionary<string, Guid> map = new Dictionary<string, Guid>();

		public void Clear()
		{
			lock (map)
			{
				map.Clear();
			}
		}

		public bool TryGetValue(string key, out Guid value)
		{
			lock (map)
			{
				return map.TryGetValue(key, out value);
			}
		}

		public void SetValue(string key, Guid value)
		{
			lock (map)
			{
				// The check runs before adding, so the map can hold up to 502 entries just before
				// it is cleared.
				if (map.Count > maxCacheSize)
				{
					map.Clear();
				}
				map[key] = value;
			}
		}
	}

	private sealed class InitiatorCacheContainer
	{
		private const int maxCacheSize = 500;

		private readonly Dictionary<Sid, InitiatorInfo> initiators = new Dictionary<Sid, InitiatorInfo>();

		public void Clear()
		{
			lock (initiators)
			{
				initiators.Clear();
			}
		}

		/// <summary>
		/// An entry cached without the initiator's Guid is dropped when a record arrives with a
		/// Guid, so the caller looks up again and updates the row with the fuller data.
		/// </summary>
		public bool TryGetInitiatorId(AdmInitiator initiator, out Guid initiatorId)
		{
			// The lookup key is built from the binary SID while SetInitiatorId builds it from the
			// string form; both must produce equal Sid values for cache hits.
			Sid sid = new Sid(initiator.SidBinaryForm, 0);
			bool fullInfo = IsFullInfoAboutInitiator(initiator);
			InitiatorInfo info;
			bool found;
			lock (initiators)
			{
				found = initiators.TryGetValue(sid, out info);
			}
			if (found)
			{
				// Partial info is only upgraded, never downgraded: a record without a Guid still
				// reuses an entry cached with one.
				if (!info.FullInfo && fullInfo)
				{
					// The lock is released between the read and the remove, so another thread may
					// change the entry in between; the worst case is one extra database lookup.
					lock (initiators)
					{
						initiators.Remove(sid);
					}
					initiatorId = Guid.Empty;
					return false;
				}
				initiatorId = info.Id;
				return true;
			}
			initiatorId = Guid.Empty;
			return false;
		}

		public void SetInitiatorId(AdmInitiator initiator, Guid initiatorId)
		{
			Sid sid = new Sid(initiator.Sid);
			bool fullInfo = IsFullInfoAboutInitiator(initiator);
			lock (initiators)
			{
				if (initiators.Count > maxCacheSize)
				{
					initiators.Clear();
				}
				initiators[sid] = new InitiatorInfo(initiatorId, fullInfo);
			}
		}

		private static bool IsFullInfoAboutInitiator(AdmInitiator initiator)
		{
			// An initiator counts as fully described only when its Guid bytes are not all zero.
			Guid initiatorGuid = new Guid(initiator.Guid);
			return !initiatorGuid.Equals(Guid.Empty);
		}
	}

	private struct InitiatorInfo
	{
		private readonly Guid id;

		private readonly bool fullInfo;

		public Guid Id => id;

		public bool FullInfo => fullInfo;

		public InitiatorInfo(Guid id, bool fullInfo)
		{
			this.id = id;
			this.fullInfo = fullInfo;
		}
	}

	private sealed class TargetObjectCacheContainer
	{
		private const int maxCacheSize = 500;

		private readonly Dictionary<Guid, Guid> targetObjects = new Dictionary<Guid, Guid>();

		public void Clear()
		{
			lock (targetObjects)
			{
				targetObjects.Clear();
			}
		}

		public bool TryGetTargetObjectId(Guid targetObjectGuid, out Guid targetObjectId)
		{
			lock (targetObjects)
			{
				return targetObjects.TryGetValue(targetObjectGuid, out targetObjectId);
			}
		}

		public void SetTargetObjectGuid(Guid targetObjectGuid, Guid targetObjectId)
		{
			if (targetObjectGuid == Guid.Empty)
			{
				return;
			}
			lock (targetObjects)
			{
				targetObjects[targetObjectGuid] = targetObjectId;
				// Unlike the other caches this one adds first and then clears, so the new entry is
				// lost when the limit is passed.
				if (targetObjects.Count > maxCacheSize)
				{
					targetObjects.Clear();
				}
			}
		}
	}
}
