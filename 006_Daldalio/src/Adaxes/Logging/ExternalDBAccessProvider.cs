/*
 * Adapts the base log provider to external SQL servers. It holds one query executor, checks for
 * the six log tables and creates any that are missing, and tests a connection by writing a sample
 * record inside a transaction that is always rolled back. The create queries and the table, column
 * and index checks are supplied by subclasses for each server type.
 */
using System;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging;

internal abstract class ExternalDBAccessProvider : DBAccessProvider, IExternalDBAccessProvider, IDBAccessProvider
{
	public const string ServicesTable = "Services";

	/// <summary>
	/// Set once in the constructor and never null. Schema creation and the connection test both run
	/// through it or through a transaction it begins.
	/// </summary>
	private readonly IExternalDBSqlQueryExecutor queryExecutor;

	protected IExternalDBSqlQueryExecutor QueryExecutor => queryExecutor;

	protected abstract string CreateInitiatorsTableQuery { get; }

	protected abstract string CreateTargetObjectsTableQuery { get; }

	protected abstract string CreateServicesTableQuery { get; }

	protected abstract string CreateOperationsTableQuery { get; }

	protected abstract string CreateOperationTypesTableQuery { get; }

	protected abstract string CreateOperations2OperationTypesTableQuery { get; }

	protected ExternalDBAccessProvider(IExternalDBSqlQueryExecutor queryExecutor)
	{
		if (queryExecutor == null)
		{
			throw new ArgumentNullException("queryExecutor");
		}
		this.queryExecutor = queryExecutor;
	}

	public abstract DateTime GetLastRecordDateTime(string adaxesServiceHostName);

	public abstract bool DoesRecordExist(Guid recordId);

	protected abstract bool IsTableExist(string tableName);

	protected abstract bool IsColumnExist(string tableName, string columnName);

	protected abstract bool IsIndexExist(string tableName, string indexName);

	/// <summary>
	/// Returns true when at least one of the six tables is missing. With checkOnly set, it only
	/// reports this; otherwise it also runs the create query for each missing table, in the listed
	/// order. Example: only Services is missing and checkOnly is false, so one create query runs
	/// and true is returned.
	/// </summary>
	public virtual bool EnsureDatabaseStructureCreated(bool checkOnly)
	{
		bool result = false;
		if (!IsTableExist("Initiators"))
		{
			result = true;
			if (!checkOnly)
			{
				QueryExecutor.ExecuteNonQuery(CreateInitiatorsTableQuery, null);
			}
		}
		if (!IsTableExist("TargetObjects"))
		{
			result = true;
			if (!checkOnly)
			{
				QueryExecutor.ExecuteNonQuery(CreateTargetObjectsTableQuery, null);
			}
		}
		if (!IsTableExist("Services"))
		{
			result = true;
			if (!checkOnly)
			{
				QueryExecutor.ExecuteNonQuery(CreateServicesTableQuery, null);
			}
		}
		if (!IsTableExist("Operations"))
		{
			result = true;
			if (!checkOnly)
			{
				QueryExecutor.ExecuteNonQuery(CreateOperationsTableQuery, null);
			}
		}
		if (!IsTableExist("OperationTypes"))
		{
			result = true;
			if (!checkOnly)
			{
				QueryExecutor.ExecuteNonQuery(CreateOperationTypesTableQuery, null);
			}
		}
		if (!IsTableExist("Operations2OperationTypes"))
		{
			result = true;
			if (!checkOnly)
			{
				QueryExecutor.ExecuteNonQuery(CreateOperations2OperationTypesTableQuery, null);
			}
		}
		return result;
	}

	public void EnsureCanConnect()
	{
		QueryExecutor.EnsureCanConnect();
	}

	/// <summary>
	/// Any exception from building, inserting or rolling back is caught and returned as an error
	/// status with its message; none propagates to the caller.
	/// </summary>
	public IAdmServiceLogDatabaseServerCommunicationInfo TestCommunication()
	{
		try
		{
			AdmLogRecord record = CreateFakeLogRecord();
			using ITransactionSqlQueryExecutor newTransaction = QueryExecutor.BeginTransaction();
			try
			{
				// Goes through the base insert path, which covers the initiator, target object,
				// operation and operation-type link, so each of those tables gets a write attempt.
				InsertRecord(newTransaction, record);
			}
			finally
			{
				// This is in finally so the sample record is discarded whether the insert
				// succeeded or threw.
				newTransaction.RollbackCurrentTransaction();
			}
			return new AdmServiceLogDatabaseServerCommunicationInfo(AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName, QueryExecutor.UserName, QueryExecutor.Database.ToAdmObject(), ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS, null);
		}
		catch (Exception ex)
		{
			return new AdmServiceLogDatabaseServerCommunicationInfo(AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName, QueryExecutor.UserName, QueryExecutor.Database.ToAdmObject(), ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_ERROR, ex.Message);
		}
	}

	/// <summary>
	/// Builds a fixed sample record: a constant GUID, the anonymous well-known SID as initiator
	/// with an empty initiator GUID, and the single operation type "set properties".
	/// </summary>
	private static AdmLogRecord CreateFakeLogRecord()
	{
		Guid newGuid = new Guid("961F162B-3871-4B48-9378-92DD359E28CC");
		Sid initiatorSid = new Sid(WellKnownSidType.AnonymousSid, null);
		// The buffer is sized from BinaryLength so GetBinaryForm fills it exactly.
		byte[] initiatorSidBytes = new byte[initiatorSid.BinaryLength];
		initiatorSid.GetBinaryForm(initiatorSidBytes, 0);
		AdmInitiator initiator = new AdmInitiator(new AdsPath("Adaxes", null, initiatorSid).ToString(), initiatorSid.ToString(), null, initiatorSidBytes, Guid.Empty.ToByteArray(), null);
		return new AdmLogRecord(DateTime.Today, DateTime.Today.AddMinutes(1.0), newGuid.ToByteArray(), initiator, CommandSender.Service.ToString(), new string[1] { "set properties" }, "<root>Fake Description</root>", OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED, new AdmExecutionLogEntryCollection(), newGuid.ToString(), null, AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName, new OperationReasonInfo("Fake operation reason", "Fake operation reason label"));
	}
}
