using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Logging.MSSql;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Logging
{
    /// <summary>
    /// SQLiteAccessProvider provides access to the internal SQLite
    /// Rules Log database.
    /// </summary>
    public sealed class SQLiteAccessProvider : LocalDBAccessProvider
    {
        public const string DataFilesDirectoryName = "LogDB";

        /// <summary>
        /// File name without extension (AdaxesLog)
        /// </summary>
        public const string DatabaseName = "AdaxesLog";

        public const string DatabaseExtention = ".db3";

        private string connectionString;
        private const int ExecutionLogMaxLength = 10000000; // ~ 9.5 MB
        /// <summary>
        /// Key bytes used only by EnsureDatabaseIsNotEncrypted, to open a file that was protected
        /// with them.
        /// </summary>
        private readonly byte[] passwordBinary = new Guid("00000000-0000-0000-0000-000000000000").ToByteArray();

        /// <overloads>Initializes a new instance of the <see cref="SQLiteAccessProvider"/> class.</overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="SQLiteAccessProvider"/> with the default parameters.
        /// </summary>
        /// <exception cref="InitializationException">Failed to init SQLiteAccessProvider.</exception>
        public SQLiteAccessProvider()
        {
            try
            {
                Init();
            }
            catch (Exception e)
            {
                throw new InitializationException(LoggingStrings.ErrorFailedToInitSQLiteAccessProvider, e);
            }
        }

        /// <inheritdoc />
        public override string DatabaseFilePath
        {
            get
            {
                string filename = DatabaseName + DatabaseExtention;
                return Path.Combine(DataFilesDirectoryPath, filename);
            }
        }

        // Returns exception in case of errors
        /// <inheritdoc />
        public override void CanWriteToDatabase()
        {
            // Throws through ExecuteScalarQuery if the database cannot be opened or the Operations
            // table cannot be read. Returning normally means the check passed.
            string sqlText = "SELECT OperationID FROM Operations LIMIT 1";
            ExecuteScalarQuery<object>(sqlText);
        }

        /// <inheritdoc />
        public override IAdmExecutionLogEntryCollection GetExecutionLog(Guid logRecordId)
        {
            var converter = new AdmExecutionLogEntryCollectionConverter(0);

            var parameters = new[]
            {
                new SqlQueryParameter(DbType.Guid, logRecordId)
            };

            IList<AdmExecutionLogEntryCollection> entries = ExecuteSelectQuery(
                "SELECT OperationExecutionLog FROM Operations WHERE OperationID = ?",
                parameters, converter);

            // A missing record or an empty result gives an empty collection instead of null.
            return entries.Count == 0
                ? new AdmExecutionLogEntryCollection()
                : entries[0];
        }

        /// <inheritdoc />
        public override string[] GetOperationTypes(Guid logRecordId)
        {
            var parameters = new[]
            {
                new SqlQueryParameter(DbType.Guid, logRecordId)
            };

            var converter = new SingleColumnDataRecordConverter<string>(0);
            return
                ExecuteSelectQuery(
                        "SELECT OperationTypeName FROM OperationTypes INNER JOIN Operations2OperationTypes ON OperationTypeID = OperationTypeRef WHERE OperationRef = ?",
                        parameters, converter)
                    .ToArray();
        }

        /// <inheritdoc />
        public override AdmLogRecord GetLogRecord(Guid logRecordId)
        {
            string hostName = AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;

            var parameters = new List<SqlQueryParameter>
            {
                new SqlQueryParameter(DbType.String, hostName),
                new SqlQueryParameter(DbType.Binary, logRecordId.ToByteArray())
            };

            // The first '?' returns the current host's DNS name as ServiceHost for every row. The
            // parameter list must start with the host name and end with the operation id.
            string selectLogString =
                "SELECT OperationID, OperationStartTime, OperationCompletionTime, OperationCommandSender, OperationDescriptionXML, OpeartionState, OperationLogonComputer, " +
                "? as ServiceHost, " +
                "TargetObjectGuid, TargetObjectName, TargetObjectType, InitiatorGuid, InitiatorAdsPath, InitiatorName, InitiatorSid, InitiatorObjectClass, OperationReason, OperationReasonLabel FROM Operations " +
                "INNER JOIN Initiators ON InitiatorRef = InitiatorID " +
                "INNER JOIN TargetObjects ON TargetObjectRef = TargetObjectID " +
                "WHERE OperationID = ?"; // insert parameter
            var converter = new AdmLogRecordConverter(this);

            IList<AdmLogRecord> records = ExecuteSelectQuery(selectLogString, parameters, converter);
            // An unknown id gives null rather than an exception.
            return records.Count <= 0 ? null : records[0];
        }

        /// <inheritdoc />
        public override int GetRecordCount(SearchParams requestParams)
        {
            if (requestParams == null)
            {
                throw new ArgumentNullException("requestParams");
            }

            var queryText = new StringBuilder();

            queryText.Append("SELECT COUNT(*) ");
            queryText.Append("FROM Operations ");

            // TargetObjects is joined only when the where clause will filter on TargetObjectGuid,
            // because that column exists only in the joined table. The join conditions here must
            // match the filters CreateWhereClause adds.
            if (!requestParams.TargetObjectGuid.Equals(Guid.Empty))
            {
                queryText.Append("INNER JOIN TargetObjects ON TargetObjectRef=TargetObjectID ");
            }

            // Likewise, Initiators is joined only when InitiatorGUID is filtered on.
            if (!requestParams.InitiatorGuid.Equals(Guid.Empty))
            {
                queryText.Append("INNER JOIN Initiators ON InitiatorRef = InitiatorID ");
            }

            var queryParameters = new List<SqlQueryParameter>();
            string whereClause = CreateWhereClause(requestParams, queryParameters);
            queryText.Append(whereClause);

            object executionResult = ExecuteScalarQuery<object>(queryText.ToString(), queryParameters);
            // COUNT(*) comes back from SQLite as a 64-bit integer. It is converted to int for the
            // caller.
            return Convert.ToInt32(executionResult, CultureInfo.InvariantCulture);
        }

        /// <inheritdoc />
        public override IList<AdmLogRecord> GetRecords(SearchParams requestParams, int pageIndex)
        {
            if (requestParams == null)
            {
                throw new ArgumentNullException("requestParams");
            }

            // Any sort property not listed falls back to OperationID.
            string sortColumn = "OperationID";
            switch (requestParams.Sort.PropertyName)
            {
                case ADM_SORTPROPERTYNAME_ENUM.ADM_SORTPROPERTYNAME_TIME:
                    sortColumn = "OperationStartTime";
                    break;
                case ADM_SORTPROPERTYNAME_ENUM.ADM_SORTPROPERTYNAME_COMMANDSENDER:
                    sortColumn = "OperationCommandSender";
                    break;
                case ADM_SORTPROPERTYNAME_ENUM.ADM_SORTPROPERTYNAME_RESULT:
                    sortColumn = "OpeartionState";
                    break;
                case ADM_SORTPROPERTYNAME_ENUM.ADM_SORTPROPERTYNAME_INITIATOR:
                    sortColumn = "InitiatorName";
                    break;
            }

            string sortDirection = requestParams.Sort.Direction == ADM_SORTDIRECTION_ENUM.ADM_SORTDIRECTION_ASCENDING
                ? Asc
                : Desc;
            string hostName = AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;

            string selectLogString;
            var parameters = new List<SqlQueryParameter>();
            // The host name must be the first parameter, because the first '?' in the select list
            // is the ServiceHost column. The where clause parameters are appended after it in the
            // order CreateWhereClause adds them.
            parameters.Add(new SqlQueryParameter(DbType.String, hostName));

            // A PageSize of zero means no paging: every matching record is returned.
            if (requestParams.PageSize == 0)
            {
                string selectNoPageTemplate = GetSelectRecordsNoPageTemplate();
                selectLogString = string.Format(
                    CultureInfo.InvariantCulture,
                    selectNoPageTemplate,
                    sortColumn,
                    sortDirection,
                    CreateWhereClause(requestParams, parameters));
            }
            else
            {
                const string selectPageTemplate =
                    "SELECT OperationID, OperationStartTime, OperationCompletionTime, OperationCommandSender, OperationDescriptionXML, OpeartionState, OperationLogonComputer, " +
                    "? as ServiceHost, " +
                    "TargetObjectGuid, TargetObjectName, TargetObjectType, InitiatorGuid, InitiatorAdsPath, InitiatorName, InitiatorSid, InitiatorObjectClass, OperationReason, OperationReasonLabel FROM Operations " +
                    "INNER JOIN Initiators ON InitiatorRef = InitiatorID " +
                    "INNER JOIN TargetObjects ON TargetObjectRef = TargetObjectID " +
                    "{4} ORDER BY {2} {3}, OperationID {3} LIMIT {1}, {0}";

                // The offset is the number of rows skipped before this page. For example,
                // pageIndex 2 with PageSize 20 skips 40 rows.
                int offset = pageIndex * requestParams.PageSize;
                int count = requestParams.PageSize;
                int pageCount = GetPageCount(requestParams);
                // Guards the +1 against int overflow when pageIndex is int.MaxValue.
                int curPage = (pageIndex == int.MaxValue ? pageIndex : pageIndex + 1);
                // On the last page, LIMIT is reduced to the rows that are actually left. For
                // example, 45 matching records with PageSize 20 and pageIndex 2 give count 45 - 40
                // = 5.
                if (pageIndex == pageCount - 1 && (requestParams.PageSize * curPage) > (pageCount - 1))
                {
                    count = GetRecordCount(requestParams) - (requestParams.PageSize * pageIndex);
                }

                selectLogString = string.Format(
                    CultureInfo.InvariantCulture,
                    selectPageTemplate,
                    count,
                    offset,
                    sortColumn,
                    sortDirection,
                    CreateWhereClause(requestParams, parameters));
            }

            var converter = new AdmLogRecordConverter(this);

            return ExecuteSelectQuery(selectLogString, parameters, converter);
        }

        /// <inheritdoc />
        public override IList<AdmLogRecord> GetRecordsAddedAfter(DateTime dateTime)
        {
            string hostName = AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;

            string selectNoPageTemplate = GetSelectRecordsNoPageTemplate();
            var parameters = new List<SqlQueryParameter>();
            parameters.Add(new SqlQueryParameter(DbType.String, hostName));
            string where = string.Empty;
            // DateTime.MinValue means no lower bound, so every record is returned, oldest
            // completion time first.
            if (dateTime != DateTime.MinValue)
            {
                where = "WHERE OperationCompletionTime >= ?";
                parameters.Add(new SqlQueryParameter(DbType.Date, dateTime));
            }

            string selectLogString = string.Format(
                CultureInfo.InvariantCulture,
                selectNoPageTemplate,
                "OperationCompletionTime",
                Asc,
                where);

            var converter = new AdmLogRecordConverter(this);
            return ExecuteSelectQuery(selectLogString, parameters, converter);
        }

        /// <inheritdoc />
        public override void Insert(AdmLogRecord record)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            using (SingleConnectionSqlQueryExecutor queryExecutor = CreateQueryExecutor())
            {
                using (ITransactionSqlQueryExecutor transactionQueryExecutor = queryExecutor.BeginTransaction())
                {
                    try
                    {
                        InsertRecord(transactionQueryExecutor, record);

                        transactionQueryExecutor.CommitCurrentTransaction();
                    }
                    catch (Exception)
                    {
                        transactionQueryExecutor.RollbackCurrentTransaction();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Batch insert entries in audit journal
        /// </summary>
        /// <param name="records"></param>
        public override void Insert(IList<AdmLogRecord> records)
        {
            if (records == null)
            {
                throw new ArgumentNullException("records");
            }

            using (SingleConnectionSqlQueryExecutor queryExecutor = CreateQueryExecutor())
            {
                using (ITransactionSqlQueryExecutor transactionQueryExecutor = queryExecutor.BeginTransaction())
                {
                    try
                    {
                        foreach (AdmLogRecord record in records)
                        {
                            InsertRecord(transactionQueryExecutor, record);
                        }

                        // The whole batch is committed in one transaction, so either all records
                        // are stored or none of them are.
                        transactionQueryExecutor.CommitCurrentTransaction();
                    }
                    catch (DbException)
                    {
                        // AD17-2078 We've faced some sporadic DirectoryComException errors "UNIQUE constraint failed: Operations.OperationID"
                        // After spending a lot of time with the issue we only can catch DbException and try to resave them one by one
                        // with the risk (yep, we are okay with this risk) to get the similar error for (some) records.
                        transactionQueryExecutor.RollbackCurrentTransaction();

                        // And retry to insert them one by one.
                        foreach (AdmLogRecord record in records)
                        {
                            // Each retry opens a new executor and takes the connection lock again.
                            // The outer executor still holds the lock on this thread, and the
                            // re-entrant monitor lets the retry proceed.
                            Insert(record);
                        }
                    }
                }
            }
        }

        /// <inheritdoc />
        public override void Remove(DateTime thresholdDate)
        {
            // Transaction in case of errors
            using (SingleConnectionSqlQueryExecutor queryExecutor = CreateQueryExecutor())
            {
                using (ITransactionSqlQueryExecutor transactionQueryExecutor = queryExecutor.BeginTransaction())
                {
                    try
                    {
                        Remove(transactionQueryExecutor, thresholdDate);
                        transactionQueryExecutor.CommitCurrentTransaction();
                    }
                    catch (Exception)
                    {
                        transactionQueryExecutor.RollbackCurrentTransaction();
                        throw;
                    }
                }
            }

            // Vacuum db only when db is not opened and no transactions are pending
            base.Remove(thresholdDate);
        }

        /// <inheritdoc />
        protected override Guid InsertRecord(ISqlQueryExecutor queryExecutor, AdmLogRecord record,
            Guid initiatorId, Guid targetObjectId)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }

            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            // A record that already carries an id keeps it. Re-inserting the same record, for
            // example in the batch retry, therefore hits the primary key on OperationID rather
            // than creating a duplicate.
            Guid insertedRecordID = record.OperationId != Guid.Empty ? record.OperationId : Guid.NewGuid();
            var queryParameters = new List<SqlQueryParameter>();
            queryParameters.Add(new SqlQueryParameter(DbType.Guid, insertedRecordID));
            queryParameters.Add(new SqlQueryParameter(DbType.Guid, initiatorId));
            queryParameters.Add(new SqlQueryParameter(DbType.Guid, targetObjectId));
            queryParameters.Add(new SqlQueryParameter(DbType.Date, record.StartTime));
            queryParameters.Add(new SqlQueryParameter(DbType.Date, record.CompletionTime));
            queryParameters.Add(new SqlQueryParameter(DbType.String, record.CommandSender));
            queryParameters.Add(new SqlQueryParameter(DbType.String, record.DescriptionXml));
            queryParameters.Add(new SqlQueryParameter(DbType.Int32, record.State));

            using (var stream = new MemoryStream())
            {
                ((AdmExecutionLogEntryCollection)record.GetExecutionLog()).Serialize(stream);

                // Serialized execution logs larger than about 9.5 MB are not stored. A message is
                // logged and the column is set to NULL, but the operation row itself is still
                // saved.
                if (stream.Length > ExecutionLogMaxLength)
                {
                    Logger.Log(Utils.SystemLog.LogMessagesService.ExecutionLogExceedSizeWarn, record.Description);
                    queryParameters.Add(new SqlQueryParameter(DbType.Byte, null));
                }
                else
                {
                    queryParameters.Add(new SqlQueryParameter(DbType.Binary, stream.ToArray()));
                }
            }

            // Parameter order must match the INSERT column list exactly. The execution log sits
            // between OpeartionState and OperationLogonComputer.
            queryParameters.Add(new SqlQueryParameter(DbType.String, record.Initiator.LogonComputer));
            queryParameters.Add(new SqlQueryParameter(DbType.String, record.OperationReason));
            queryParameters.Add(new SqlQueryParameter(DbType.String, record.OperationReasonLabel));

            queryExecutor.ExecuteNonQuery(
                "INSERT INTO Operations (OperationID, InitiatorRef, TargetObjectRef, OperationStartTime, OperationCompletionTime, OperationCommandSender, OperationDescriptionXML, OpeartionState, OperationExecutionLog, OperationLogonComputer, OperationReason, OperationReasonLabel) " +
                "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", queryParameters);

            return insertedRecordID;
        }

        /// <inheritdoc />
        protected override bool TryGetInitiatorId(ISqlQueryExecutor queryExecutor, AdmInitiator initiator,
            out Guid initiatorId)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }

            if (initiator == null)
            {
                throw new ArgumentNullException("initiator");
            }

            // Initiators are matched by SID alone. The other initiator fields are refreshed
            // through UpdateInitiator.
            byte[] sid = initiator.SidBinaryForm;

            var queryParameters = new[]
            {
                new SqlQueryParameter(DbType.Binary, sid)
            };
            var converter = new SingleColumnDataRecordConverter<Guid>(0);

            IList<Guid> executionResult = queryExecutor.ExecuteSelectQuery(
                "SELECT InitiatorID FROM Initiators WHERE InitiatorSid=?", queryParameters, converter);

            if (executionResult.Count != 0)
            {
                initiatorId = executionResult[0];
                return true;
            }

            initiatorId = Guid.Empty;
            return false;
        }

        /// <inheritdoc />
        protected override void UpdateInitiator(ISqlQueryExecutor queryExecutor, AdmInitiator initiator, Guid initiatorId)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }

            if (initiator == null)
            {
                throw new ArgumentNullException("initiator");
            }

            var queryParameters = new[]
            {
                new SqlQueryParameter(DbType.String, initiator.AdsPath),
                new SqlQueryParameter(DbType.String, initiator.Name),
                new SqlQueryParameter(DbType.Binary, initiator.GuidBinaryForm),
                new SqlQueryParameter(DbType.String, initiator.ObjectClass),
                new SqlQueryParameter(DbType.Guid, initiatorId)
            };
            queryExecutor.ExecuteNonQuery(
                "UPDATE Initiators SET InitiatorAdsPath = ?, InitiatorName = ?, InitiatorGUID = ?, InitiatorObjectClass = ? WHERE (InitiatorID = ?)",
                queryParameters);
        }

        /// <inheritdoc />
        protected override Guid InsertInitiator(ISqlQueryExecutor queryExecutor, AdmInitiator initiator)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }

            if (initiator == null)
            {
                throw new ArgumentNullException("initiator");
            }

            Guid initiatorId = Guid.NewGuid();

            var queryParameters = new[]
            {
                new SqlQueryParameter(DbType.Guid, initiatorId),
                new SqlQueryParameter(DbType.String, initiator.AdsPath),
                new SqlQueryParameter(DbType.String, initiator.Name),
                new SqlQueryParameter(DbType.Binary, initiator.SidBinaryForm),
                new SqlQueryParameter(DbType.Binary, initiator.GuidBinaryForm),
                new SqlQueryParameter(DbType.String, initiator.ObjectClass)
            };

            queryExecutor.ExecuteNonQuery(
                "INSERT INTO Initiators (InitiatorID, InitiatorAdsPath, InitiatorName, InitiatorSid, InitiatorGuid, InitiatorObjectClass) " +
                "VALUES (?, ?, ?, ?, ?, ?)", queryParameters);
            return initiatorId;
        }

        /// <inheritdoc />
        protected override bool TryGetTargetObjectId(ISqlQueryExecutor queryExecutor, AdmLogRecord record,
            out Guid targetObjectId)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }

            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            // A record without a target GUID never matches an existing target object, so it always
            // gets a new TargetObjects row.
            if (record.TargetObjectGuidInternal == Guid.Empty)
            {
                targetObjectId = Guid.Empty;
                return false;
            }

            var queryParameters = new[]
            {
                new SqlQueryParameter(DbType.Guid, record.TargetObjectGuidInternal)
            };
            var converter = new SingleColumnDataRecordConverter<Guid>(0);

            IList<Guid> executionResult = queryExecutor.ExecuteSelectQuery(
                "SELECT TargetObjectID FROM TargetObjects WHERE TargetObjectGuid=?", queryParameters, converter);

            if (executionResult.Count > 0)
            {
                targetObjectId = executionResult[0];
                return true;
            }

            targetObjectId = Guid.Empty;
            return false;
        }

        /// <inheritdoc />
        protected override void UpdateTargetObject(ISqlQueryExecutor queryExecutor, AdmLogRecord record,
            Guid targetObjectId)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }

            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            // An empty id refers to no row, so nothing is updated.
            if (targetObjectId == Guid.Empty)
            {
                return;
            }

            var queryParameters = new[]
            {
                new SqlQueryParameter(DbType.String, record.TargetObjectName),
                new SqlQueryParameter(DbType.Guid, targetObjectId)
            };
            queryExecutor.ExecuteNonQuery(
                "UPDATE TargetObjects SET TargetObjectName = ? WHERE (TargetObjectID = ?)",
                queryParameters);
        }

        /// <inheritdoc />
        protected override Guid InsertTargetObject(ISqlQueryExecutor queryExecutor, AdmLogRecord record)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }

            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            Guid targetObjectId = Guid.NewGuid();

            var queryParameters = new[]
            {
                new SqlQueryParameter(DbType.Guid, targetObjectId),
                new SqlQueryParameter(DbType.Guid, record.TargetObjectGuidInternal == Guid.Empty
                    ? null
                    : (object)record.TargetObjectGuidInternal),
                new SqlQueryParameter(DbType.String, record.TargetObjectName),
                new SqlQueryParameter(DbType.String, record.TargetObjectType)
            };

            queryExecutor.ExecuteNonQuery(
                "INSERT INTO TargetObjects (TargetObjectID, TargetObjectGuid, TargetObjectName, TargetObjectType) " +
                "VALUES (?, ?, ?, ?)", queryParameters);

            return targetObjectId;
        }

        /// <inheritdoc />
        protected override bool TryGetOperationTypeId(ISqlQueryExecutor queryExecutor, string operationTypeName,
            out Guid operationTypeId)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }

            // Null or empty type names are rejected before the lookup.
            ExceptionHelper.ThrowIfNullOrEmpty(operationTypeName, "operationTypeName");

            var queryParameters = new[]
            {
                new SqlQueryParameter(DbType.String, operationTypeName)
            };
            var converter = new SingleColumnDataRecordConverter<Guid>(0);

            IList<Guid> executionResult = queryExecutor.ExecuteSelectQuery(
                "SELECT OperationTypeID FROM OperationTypes WHERE OperationTypeName=?", queryParameters, converter);

            if (executionResult.Count > 0)
            {
                operationTypeId = executionResult[0];
                return true;
            }

            operationTypeId = Guid.Empty;
            return false;
        }

        /// <inheritdoc />
        protected override Guid InsertOperationType(ISqlQueryExecutor queryExecutor, string operationTypeName)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(operationTypeName, "operationTypeName");

            Guid operationTypeId = Guid.NewGuid();

            var queryParameters = new[]
            {
                new SqlQueryParameter(DbType.Guid, operationTypeId),
                new SqlQueryParameter(DbType.String, operationTypeName)
            };

            queryExecutor.ExecuteNonQuery(
                "INSERT INTO OperationTypes (OperationTypeID, OperationTypeName) VALUES (?, ?)",
                queryParameters);

            return operationTypeId;
        }

        /// <inheritdoc />
        protected override void InsertOperation2OperationTypeLink(ISqlQueryExecutor queryExecutor,
            Guid operationId, Guid operationTypeId)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }

            var queryParameters = new[]
            {
                new SqlQueryParameter(DbType.Guid, operationId),
                new SqlQueryParameter(DbType.Guid, operationTypeId)
            };
            queryExecutor.ExecuteNonQuery("INSERT INTO Operations2OperationTypes(OperationRef, OperationTypeRef) " +
                                          "VALUES (?, ?)", queryParameters);
        }


        // Helper methods

        private static string DataFilesDirectoryPath
        {
            get
            {
                string serviceDir = AppDomain.CurrentDomain.BaseDirectory;
                return Path.Combine(serviceDir, DataFilesDirectoryName);
            }
        }

        private void Init()
        {
            EnsureDataFilesDirectoryExist();

            var sb = new SQLiteConnectionStringBuilder();
            string dataBaseFileName = DatabaseFilePath;
            sb.DataSource = dataBaseFileName;
            // Pooled connections keep the per-call CreateConnection cheap.
            // EnsureDatabaseIsNotEncrypted turns pooling off for its probe.
            sb.Pooling = true;
            // Date values are read back as UTC. Stored times and the DateTime filters passed in
            // are compared with that in mind.
            sb.DateTimeKind = DateTimeKind.Utc;

            connectionString = sb.ConnectionString;

            // auto_vacuum only takes effect if it is set before any table exists. That is why it
            // is issued only when the file is new, before DatabaseInititalizer creates the tables.
            // For an existing file the setting cannot change, so the only check needed is for
            // encryption.
            if (!File.Exists(dataBaseFileName))
            {
                // auto_vacuum = 1 — reduces the db size automatically after deleting rows, and such usage leaves the database file fragmented
                // Note that this setting must be applied when creating/connecting to db file
                // It can only be changed while the database is empty (no tables have been created).
                ExecuteNonQueryCommand("PRAGMA auto_vacuum = 1");
            }
            else
            {
                EnsureDatabaseIsNotEncrypted();
            }

            // Schema creation, column upgrades and the legacy data move run here, after the
            // connection string is final. That includes any password kept by
            // EnsureDatabaseIsNotEncrypted.
            var databaseInitializer = new DatabaseInititalizer(this);
            databaseInitializer.Init();
        }

        private static void EnsureDataFilesDirectoryExist()
        {
            if (!System.IO.Directory.Exists(DataFilesDirectoryPath))
            {
                System.IO.Directory.CreateDirectory(DataFilesDirectoryPath);
            }
        }

        /// <summary>
        /// Detects a database file that can only be read with a password and removes that password.
        /// First it probes the file without a password. Only an SQLiteException from that probe
        /// leads to the decryption attempt.
        /// </summary>
        private void EnsureDatabaseIsNotEncrypted()
        {
            var connectionStringBuilder = new SQLiteConnectionStringBuilder(connectionString);
            // The probe uses an unpooled connection, so a connection that failed to read the file
            // is not returned to the pool and reused later by normal traffic.
            connectionStringBuilder.Pooling = false;

            // We are not sure for now what happens in case of library conflicts,
            // but most likely a security error will occur
            try
            {
                var connection = new SQLiteConnection(connectionStringBuilder.ToString());
                try
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "PRAGMA table_info(Operations)";
                        using (IDataReader reader = command.ExecuteReader())
                        {
                            // Reading one row of table metadata forces SQLite to read the file
                            // header and schema. With a password-protected file this throws,
                            // whereas Open alone may succeed.
                            reader.Read();
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            catch (SQLiteException)
            {
                // The retry opens the file with the fixed key held in passwordBinary, written as a
                // hex string.
                connectionStringBuilder.Password = Transform.ToHexString(passwordBinary);
                using (var connection = new SQLiteConnection(connectionStringBuilder.ToString()))
                {
                    connection.Open();
                    try
                    {
                        // Passing null as the new password removes the encryption in place. From
                        // then on the plain connection string built in Init works.
#if NETFRAMEWORK
                        connection.ChangePassword((string)null);
#else
                        // The netstandard build of System.Data.SQLite has no encryption support.
                        throw new PlatformNotSupportedException();
#endif
                    }
                    catch (Exception exc)
                    {
                        Logger.Log(Utils.SystemLog.LogMessagesService.ErrorRemovePasswordFromLogDb, exc);
                        // If removing the password fails, the provider keeps working on the
                        // protected file: every later connection uses this password-bearing
                        // connection string instead of the plain one.
                        connectionString = connectionStringBuilder.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Creates and opens the connection</summary>
        /// <returns>
        /// An opened connection to database</returns>
        private IDbConnection CreateConnection()
        {
            var connection = new SQLiteConnection(connectionString);
            try
            {
                connection.Open();
                return connection;
            }
            catch (Exception)
            {
                connection.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Creates the query executor</summary>
        /// <returns>
        /// The query executor</returns>
        private SingleConnectionSqlQueryExecutor CreateQueryExecutor()
        {
            var connection = new SyncDBConnection(this);
            try
            {
                // The executor is created with true, and the connection is disposed if the
                // constructor throws, so the connection lock is never left held.
                return new SingleConnectionSqlQueryExecutor(connection, true);
            }
            catch (Exception)
            {
                connection.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Executes the non query command</summary>
        /// <param name="query">
        /// The query string.</param>
        /// <param name="queryParameters">
        /// Query parameters</param>
        private void ExecuteNonQueryCommand(string query, IList<SqlQueryParameter> queryParameters = null)
        {
            try
            {
                using (SingleConnectionSqlQueryExecutor queryExecutor = CreateQueryExecutor())
                {
                    queryExecutor.ExecuteNonQuery(query, queryParameters);
                }
            }
            catch (SQLiteException exc)
            {
                 // SQLite errors are rethrown as DirectoryComException with only the message. The
                 // original exception is not kept as the inner exception.
                 throw new DirectoryComException(exc.Message);
            }
        }

        /// <summary>
        /// Executes the query that should not contain data and return the first column of the first row</summary>
        /// <typeparam name="T">
        /// Type of execution result</typeparam>
        /// <param name="query">
        /// The query string.</param>
        /// <param name="queryParameters">
        /// Query parameters</param>
        /// <returns>
        /// Execution result</returns>
        private T ExecuteScalarQuery<T>(string query, IList<SqlQueryParameter> queryParameters = null)
        {
            try
            {
                using (SingleConnectionSqlQueryExecutor queryExecutor = CreateQueryExecutor())
                {
                    return queryExecutor.ExecuteScalarQuery<T>(query, queryParameters);
                }
            }
            catch (SQLiteException exc)
            {
                throw new DirectoryComException(exc.Message);
            }
        }

        /// <summary>
        /// Executes a readonly select query</summary>
        /// <typeparam name="T">
        /// Type of row</typeparam>
        /// <param name="query">
        /// The query string.</param>
        /// <param name="queryParameters">
        /// Query parameters</param>
        /// <param name="converter">
        /// Converter to use while converting</param>
        /// <returns>
        /// Select results</returns>
        private IList<T> ExecuteSelectQuery<T>(string query, IList<SqlQueryParameter> queryParameters,
            IDataRecordConverter<T> converter)
        {
            try
            {
                using (SingleConnectionSqlQueryExecutor queryExecutor = CreateQueryExecutor())
                {
                    return queryExecutor.ExecuteSelectQuery(query, queryParameters, converter);
                }
            }
            catch (SQLiteException exc)
            {
                throw new DirectoryComException(exc.Message);
            }
        }

        /// <summary>
        /// Returns a select template string, that should have the following fragments inserted in placeholders
        /// 0 - comumn(s) to order by (order by is chosen by user)
        /// 1 - sort direction (asc or desc, order by direction)
        /// 2 - where clause, so the result is like WHERE OperationCompletionTime >= ?
        /// The service host name is passed as the first query parameter.</summary>
        private static string GetSelectRecordsNoPageTemplate()
        {
            return
                "SELECT OperationID, OperationStartTime, OperationCompletionTime, OperationCommandSender, OperationDescriptionXML, OpeartionState, OperationLogonComputer, " +
                "? as ServiceHost, " +
                "TargetObjectGuid, TargetObjectName, TargetObjectType, InitiatorGuid, InitiatorAdsPath, InitiatorName, InitiatorSid, InitiatorObjectClass, OperationReason, OperationReasonLabel FROM Operations " +
                "INNER JOIN Initiators ON InitiatorRef = InitiatorID " +
                "INNER JOIN TargetObjects ON TargetObjectRef = TargetObjectID " +
                "{2} ORDER BY {0} {1}, OperationID {1}";
        }

        /// <summary>
        /// Builds an AND-joined WHERE clause and appends the matching parameters, in the same
        /// order, to queryParameters. Fields at their default value (DateTime.MinValue, Guid.Empty,
        /// null or empty string) add no condition. With no conditions the result is an empty
        /// string.
        /// </summary>
        private static string CreateWhereClause(LogRequestParams requestParams,
            List<SqlQueryParameter> queryParameters)
        {
            var whereClause = new List<string>();

            if (requestParams.StartDateTime != DateTime.MinValue)
            {
                whereClause.Add("(OperationStartTime >= ?)");
                queryParameters.Add(new SqlQueryParameter(DbType.Date, requestParams.StartDateTime));
            }

            if (requestParams.EndDateTime != DateTime.MinValue)
            {
                // The end bound is inclusive and, like the start bound, compares against
                // OperationStartTime.
                whereClause.Add("(OperationStartTime <= ?)");
                queryParameters.Add(new SqlQueryParameter(DbType.Date, requestParams.EndDateTime));
            }

            if (!requestParams.TargetObjectGuid.Equals(Guid.Empty))
            {
                whereClause.Add("(TargetObjectGuid = ?)");
                // The GUID is bound as bytes to match how TargetObjectGuid is stored.
                queryParameters.Add(new SqlQueryParameter(DbType.Binary, requestParams.TargetObjectGuid.ToByteArray()));
            }

            if (!requestParams.InitiatorGuid.Equals(Guid.Empty))
            {
                whereClause.Add("(InitiatorGUID = ?)");
                queryParameters.Add(new SqlQueryParameter(DbType.Binary, requestParams.InitiatorGuid.ToByteArray()));
            }

            if (!string.IsNullOrEmpty(requestParams.CommandSender))
            {
                whereClause.Add("(OperationCommandSender = ?)");
                queryParameters.Add(new SqlQueryParameter(DbType.String, requestParams.CommandSender));
            }

            // The trailing space lets the templates append ORDER BY directly after the clause.
            return whereClause.Count <= 0 ? string.Empty : "WHERE " + string.Join(" AND ", whereClause.ToArray()) + " ";
        }

        /// <summary>
        /// Deletes at most 20000 operations per call, those with a start time at or before
        /// thresholdDate. Older rows beyond that batch are left for later calls. The order is links
        /// first, then operations, then initiators and target objects that are no longer
        /// referenced.
        /// </summary>
        private static void Remove(ISqlQueryExecutor queryExecutor, DateTime thresholdDate)
        {
            // Remove stale rows from Operations2OperationTypes table.
            // Content of this table is dependent on content of Operations table so one may have operation without operation types.
            // This happens if operation’s type ref id conts in Operations table, but there is no such an id in Operations2OperationTypes table
            var maxRecordsToFetch = new List<SqlQueryParameter>();
            // Link rows whose operation no longer exists are cleaned up first, also capped at
            // 20000 per call.
            maxRecordsToFetch.Add(new SqlQueryParameter(DbType.Int32, 20000));
            IList<Guid> operationIds = queryExecutor.ExecuteSelectQuery(
                "SELECT OperationRef FROM Operations2OperationTypes " +
                "WHERE NOT EXISTS (SELECT * FROM Operations WHERE OperationRef = OperationID) " +
                "LIMIT ?", maxRecordsToFetch, new SingleColumnDataRecordConverter<Guid>(0));
            if (operationIds.Count > 0)
            {
                RemoveFromOperations2OperationTypes(queryExecutor, operationIds);
            }

            // remove records from Operations table
            var queryParameters = new[]
            {
                new SqlQueryParameter(DbType.Date, thresholdDate),
                new SqlQueryParameter(DbType.Int32, 20000)
            };
            operationIds = queryExecutor.ExecuteSelectQuery("SELECT OperationId FROM Operations WHERE OperationStartTime <= ? " +
                "LIMIT ?", queryParameters, new SingleColumnDataRecordConverter<Guid>(0));
            // When no operation is old enough, initiators and target objects are not scanned.
            if (operationIds.Count == 0)
            {
                return;
            }

            // Remove the stale records in the opposite order we insert records.
            // First, remove relative rows from Operations2OperationTypes table.
            RemoveFromOperations2OperationTypes(queryExecutor, operationIds);
            // Remove records from Operations table.
            RemoveOperationsByIds(queryExecutor, operationIds);
            // Remove records from Initiator table that are not used in the Operations table.
            queryExecutor.ExecuteNonQuery(
                "DELETE FROM Initiators WHERE NOT EXISTS (SELECT * FROM Operations WHERE InitiatorRef = InitiatorID)", null);
            // Remove records from TargetObjects table that are not used in the Operations table.
            queryExecutor.ExecuteNonQuery(
                "DELETE FROM TargetObjects  WHERE NOT EXISTS (SELECT * FROM Operations WHERE TargetObjectRef = TargetObjectID)", null);
        }

        private static void RemoveOperationsByIds(ISqlQueryExecutor queryExecutor, IList<Guid> operationIds)
        {
            // sqlite can't operate with more than 1000 queryParameters.
            for (int i = 0; i < operationIds.Count; i++)
            {
                queryExecutor.ExecuteNonQuery(
                    "DELETE FROM Operations WHERE OperationId = ?",
                    new[] { new SqlQueryParameter(DbType.Guid, operationIds[i]) });
            }
        }

        private static void RemoveFromOperations2OperationTypes(ISqlQueryExecutor queryExecutor, IList<Guid> operationIds)
        {
            // sqlite can't operate with more than 1000 queryParameters.
            for (int i = 0; i < operationIds.Count; i++)
            {
                queryExecutor.ExecuteNonQuery(
                    "DELETE FROM Operations2OperationTypes WHERE OperationRef = ?",
                    new[] { new SqlQueryParameter(DbType.Guid, operationIds[i]) });
            }
        }

        /// <summary>
        /// Class is responsible for creating database and filling it with default parameters in case of first run
        /// or moving information from old tables to a new format </summary>
        private class DatabaseInititalizer
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="DatabaseInititalizer"/> class.
            /// Creates a db alteration object </summary>
            /// <param name="owner">
            /// The owner.</param>
            public DatabaseInititalizer(SQLiteAccessProvider owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Initializes the db</summary>
            public void Init()
            {
                // The order matters. Tables must exist before columns are added to them, and the
                // new tables must have every column before legacy records are copied into them.
                EnsureTablesCreated();
                EnsureTablesUpgradedTo20262();
                CopyDataFromLegacyTables();
            }

            private readonly SQLiteAccessProvider owner;

            // legacy table names
            private const string InitiatorsLegacyTable = "Initiator";
            private const string TargetObjectsLegacyTable = "TargetObject";
            private const string OperationsLegacyTable = "Operation";
            private const string OperationTypesLegacyTable = "OperationType";
            private const string Operations2OperationTypesLegacyTable = "Operation2OperationType";

            #region Db upgrade methods

            /// <summary>
            /// TargetObjects and Initiators are created before Operations, which refers to both.
            /// </summary>
            private void EnsureTablesCreated()
            {
                EnsureTargetObjectsTableCreated();
                EnsureInitiatorsTableCreated();
                EnsureOperationsTableCreated();
                EnsureOperationTypesTableCreate();
                EnsureOperations2OperationTypesTableCreated();
            }

            private void EnsureTargetObjectsTableCreated()
            {
                if (DoesTableExist("TargetObjects"))
                {
                    return;
                }

                owner.ExecuteNonQueryCommand(
                    "CREATE TABLE TargetObjects(" +
                    "TargetObjectID GUID PRIMARY KEY, " +
                    "TargetObjectGuid GUID, " +
                    "TargetObjectName TEXT(255), " +
                    "TargetObjectType TEXT(32))");
                owner.ExecuteNonQueryCommand("CREATE INDEX Idx_TargetObjectGuid ON TargetObjects(TargetObjectGuid)");
            }

            private void EnsureInitiatorsTableCreated()
            {
                if (DoesTableExist("Initiators"))
                {
                    return;
                }

                owner.ExecuteNonQueryCommand(
                    "CREATE TABLE Initiators(" +
                    "InitiatorID GUID PRIMARY KEY, " +
                    "InitiatorAdsPath TEXT(255), " +
                    "InitiatorName TEXT(255), " +
                    "InitiatorSid BLOB NOT NULL, " +
                    "InitiatorGuid GUID, " +
                    "InitiatorObjectClass TEXT(60))");
                owner.ExecuteNonQueryCommand("CREATE INDEX Idx_InitiatorGuid ON Initiators (InitiatorGuid)");
            }

            private void EnsureOperationsTableCreated()
            {
                if (DoesTableExist("Operations"))
                {
                    return;
                }

                string operationsTableCreateSqlCommand =
                    "CREATE TABLE Operations(" +
                    "OperationID GUID PRIMARY KEY," +
                    "InitiatorRef GUID NOT NULL, " +
                    "TargetObjectRef GUID NOT NULL, " +
                    "OperationStartTime DateTime, " +
                    "OperationCompletionTime DateTime, " +
                    "OperationCommandSender TEXT(10), " +
                    "OperationDescriptionXML TEXT, " +
                    "OpeartionState INTEGER NOT NULL," +
                    "OperationExecutionLog BLOB, " +
                    "OperationLogonComputer TEXT(50), " +
                    "OperationReason TEXT, " +
                    "OperationReasonLabel TEXT(255), " +
                    "CONSTRAINT FK_InitiatorRef FOREIGN KEY (InitiatorRef) REFERENCES Initiators(InitiatorID), " +
                    "CONSTRAINT FK_TargetObjectRef FOREIGN KEY (TargetObjectRef) REFERENCES TargetObjects(TargetObjectID))";
                owner.ExecuteNonQueryCommand(operationsTableCreateSqlCommand);
                owner.ExecuteNonQueryCommand("CREATE INDEX Idx_InitiatorRef ON Operations(InitiatorRef)");
                owner.ExecuteNonQueryCommand("CREATE INDEX Idx_TargetObjectRef ON Operations (TargetObjectRef)");
                owner.ExecuteNonQueryCommand("CREATE INDEX Idx_OperationStartTime ON Operations (OperationStartTime)");
                owner.ExecuteNonQueryCommand(
                    "CREATE INDEX Idx_OperationCompletionTime ON Operations (OperationCompletionTime)");
            }

            private void EnsureOperationTypesTableCreate()
            {
                if (DoesTableExist("OperationTypes"))
                {
                    return;
                }

                owner.ExecuteNonQueryCommand(
                    "CREATE TABLE OperationTypes(" +
                    "OperationTypeID GUID PRIMARY KEY, " +
                    "OperationTypeName TEXT(50) NOT NULL)");
            }

            private void EnsureOperations2OperationTypesTableCreated()
            {
                if (DoesTableExist("Operations2OperationTypes"))
                {
                    return;
                }

                owner.ExecuteNonQueryCommand(
                    "CREATE TABLE Operations2OperationTypes(" +
                    "OperationRef GUID, " +
                    "OperationTypeRef GUID, " +
                    "CONSTRAINT PK_Operations2OperationTypes PRIMARY KEY(OperationRef, OperationTypeRef), " +
                    "CONSTRAINT FK_OperationID FOREIGN KEY (OperationRef) REFERENCES Operations(OperationID) ON DELETE CASCADE, " +
                    "CONSTRAINT FK_OperationTypeID FOREIGN KEY (OperationTypeRef) REFERENCES OperationTypes(OperationTypeRef) ON DELETE CASCADE)");
                owner.ExecuteNonQueryCommand("CREATE INDEX Idx_OperationRef ON Operations2OperationTypes (OperationRef)");
            }

            /// <summary>
            /// The legacy data is moved only when all five old tables exist. A partial set is left
            /// untouched.
            /// </summary>
            private void CopyDataFromLegacyTables()
            {
                if (!DoesTableExist(InitiatorsLegacyTable) ||
                    !DoesTableExist(TargetObjectsLegacyTable) ||
                    !DoesTableExist(OperationsLegacyTable) ||
                    !DoesTableExist(OperationTypesLegacyTable) ||
                    !DoesTableExist(Operations2OperationTypesLegacyTable))
                {
                    return;
                }

                // This connection holds the lock for both the copy and the drop.
                using (var connection = new SyncDBConnection(owner))
                {
                    try
                    {
                        CopyLogRecords(connection);
                        DropLegacyTables(connection);
                    }
                    catch (Exception exc)
                    {
                        Logger.Log(Utils.SystemLog.LogMessagesService.ErrorMigrateLogRecordsToNewDb, exc);
                    }
                }
            }

            private void CopyLogRecords(IDbConnection connection)
            {
                var queryExecutor = new SingleConnectionSqlQueryExecutor(connection, false);
                using (queryExecutor)
                {
                    var recordConverter = new LegacyAdmLogRecordConverter(
                        new LegacyLogRecordDataFetcher(queryExecutor));
                    // All legacy rows are copied in a single transaction, so the new tables
                    // receive either all of them or none.
                    ITransactionSqlQueryExecutor transactionQueryExecutor = queryExecutor.BeginTransaction();
                    try
                    {
                        using (IDbCommand command = connection.CreateCommand())
                        {
                            command.CommandText =
                                "SELECT Operation.OperationID, " +
                                "Operation.OperationStartTime,  " +
                                "Operation.OperationCompletionTime, " +
                                "Operation.OperationCommandSender, " +
                                "Operation.OperationDescriptionXML, " +
                                "Operation.OperationExecutionLog, " +
                                "Operation.OperationTargetObjectGUID, " +
                                "Initiator.InitiatorAdsPath, " +
                                "Initiator.InitiatorName, " +
                                "Initiator.InitiatorSID, " +
                                "Initiator.InitiatorGUID, " +
                                "Initiator.InitiatorObjectClass, " +
                                "Operation.OpeartionState, " +
                                "TargetObject.TargetObjectName, " +
                                "TargetObject.TargetObjectType " +
                                "FROM Operation " +
                                "LEFT JOIN Initiator ON Operation.InitiatorRef = Initiator.InitiatorID " +
                                "LEFT JOIN TargetObject ON Operation.TargetObjectRef = TargetObject.TargetObjectID " +
                                "ORDER BY OperationID";
                            using (IDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    AdmLogRecord record = recordConverter.Convert(reader);
                                    // Each legacy row goes through the normal InsertRecord path,
                                    // so initiators, target objects and operation types are looked
                                    // up or created the same way as for new records.
                                    owner.InsertRecord(transactionQueryExecutor, record);
                                }
                            }
                        }

                        transactionQueryExecutor.CommitCurrentTransaction();
                    }
                    catch (Exception)
                    {
                        transactionQueryExecutor.RollbackCurrentTransaction();
                        throw;
                    }
                    finally
                    {
                        transactionQueryExecutor.Dispose();
                    }
                }
            }

            /// <summary>
            /// The link table is dropped first and the tables it depends on after it.
            /// </summary>
            private static void DropLegacyTables(IDbConnection connection)
            {
                var queryExecutor = new SingleConnectionSqlQueryExecutor(connection, false);
                using (queryExecutor)
                {
                    queryExecutor.ExecuteNonQuery("DROP TABLE Operation2OperationType", null);
                    queryExecutor.ExecuteNonQuery("DROP TABLE OperationType", null);
                    queryExecutor.ExecuteNonQuery("DROP TABLE Operation", null);
                    queryExecutor.ExecuteNonQuery("DROP TABLE Initiator", null);
                    queryExecutor.ExecuteNonQuery("DROP TABLE TargetObject", null);
                }
            }

            /// <summary>
            /// Adds the two reason columns to an Operations table created before they existed. Each
            /// column is checked on its own, so an upgrade that stopped halfway is completed on the
            /// next start.
            /// </summary>
            private void EnsureTablesUpgradedTo20262()
            {
                if (!DoesColumnExist("Operations", "OperationReason"))
                {
                    AddColumn("Operations", "OperationReason", "TEXT");
                }
                if (!DoesColumnExist("Operations", "OperationReasonLabel"))
                {
                    AddColumn("Operations", "OperationReasonLabel", "TEXT(255)");
                }
            }

            private bool DoesTableExist(string tableName)
            {
                using (var connection = new SyncDBConnection(owner))
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        // The table name is concatenated into the statement. Callers pass only the
                        // fixed names used in this class.
                        string selectQuery = "PRAGMA table_info(" + tableName + ")";
                        command.CommandText = selectQuery;
                        using (IDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }

            private bool DoesColumnExist(string tableName, string columnName)
            {
                using (var connection = new SyncDBConnection(owner))
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        // pragma_table_info is a table-valued function you can query like a table. SQLite may optimize this since
                        // it only inspects metadata, not table rows.
                        // Still, it’s a schema inspection operation under the hood — it reads from the internal sqlite_master 
                        // catalog, so it’s fast but not totally "free."
                        string sqlQuery = @"
                    SELECT 1
                    FROM pragma_table_info(?)
                    WHERE name = ?
                    LIMIT 1";
                        var queryParameters = new[]
                        {
                            new SqlQueryParameter(DbType.String, tableName),
                            new SqlQueryParameter(DbType.String, columnName)
                        };
                        Int64? result = owner.ExecuteScalarQuery<Int64?>(sqlQuery, queryParameters);
                        // The query yields NULL when no column matches, so HasValue is false
                        // exactly when the column is missing.
                        return result.HasValue;
                    }
                }
            }

            private void AddColumn(string tableName, string columnName, string columnType)
            {
                using (var connection = new SyncDBConnection(owner))
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        // Table, column and type are inserted as text, so only the constant names
                        // from EnsureTablesUpgradedTo20262 are passed here.
                        string sqlQuery = $"ALTER TABLE {tableName} ADD COLUMN {columnName} {columnType}";
                        owner.ExecuteNonQueryCommand(sqlQuery);
                    }
                }
            }
            #endregion

            /// <summary>
            /// Data record convertor in old db format</summary>
            private class LegacyAdmLogRecordConverter : DataRecordConverter<AdmLogRecord>
            {
                /// <summary>
                /// Initializes a new instance of the <see cref="LegacyAdmLogRecordConverter"/> class.
                /// Creates a new record convertor </summary>
                /// <param name="dataFetcher">
                /// Data fetcher to use</param>
                public LegacyAdmLogRecordConverter(ILogRecordDataFetcher dataFetcher)
                {
                    this.dataFetcher = dataFetcher;
                }

                /// <inheritdoc />
                public override AdmLogRecord Convert(IDataRecord dataRecord)
                {
                    if (dataRecord == null)
                    {
                        throw new ArgumentNullException("dataRecord");
                    }

                    // -1 stands for a legacy row without an id.
                    int id = -1;
                    if (!dataRecord.IsDBNull(FieldId))
                    {
                        id = dataRecord.GetInt32(FieldId);
                    }

                    DateTime startTime = GetDateTimeFromDataRecord(dataRecord, FieldStartTime);
                    DateTime completionTime = GetDateTimeFromDataRecord(dataRecord, FieldCompletionTime);
                    string commandSender = GetStringFromDataRecord(dataRecord, FieldCommandSender);
                    string descriptionXml = GetStringFromDataRecord(dataRecord, FieldDescriptionXml);
                    AdmExecutionLogEntryCollection executionLog = executionLogConverter.Convert(dataRecord);
                    Guid targetObjectGuid = GetGuidFromDataRecord(dataRecord, FieldTargetObjectGuid);
                    string initiatorAdsPath = GetStringFromDataRecord(dataRecord, FieldInitiatorAdsPath);
                    string initiatorName = GetStringFromDataRecord(dataRecord, FieldInitiatorName);
                    byte[] initiatorSid = GetBytesFromDataRecord(dataRecord, FieldInitiatorSid, Sid.MaxBinaryLength);
                    if (initiatorSid == null)
                    {
                        // A missing SID becomes an empty array instead of null.
                        initiatorSid = new byte[] { };
                    }

                    Guid initiatorGuid = GetGuidFromDataRecord(dataRecord, FieldInitiatorGuid);
                    string initiatorObjectClass = GetStringFromDataRecord(dataRecord, FieldInitiatorObjectClass);
                    // The state column is read without a NULL check.
                    var state = (OPERATION_STATE_ENUM)dataRecord.GetInt32(FieldState);
                    string targetObjectName = GetStringFromDataRecord(dataRecord, FieldTargetObjectName);
                    string targetObjectType = GetStringFromDataRecord(dataRecord, FieldTargetObjectType);

                    var initiator = new AdmInitiator(initiatorAdsPath, initiatorName, null,
                        initiatorSid, initiatorGuid.ToByteArray(), initiatorObjectClass);
                    return new AdmLogRecord(
                        startTime, completionTime, targetObjectGuid.ToByteArray(), initiator,
                        commandSender, (string[])null, descriptionXml, state, executionLog,
                        targetObjectName, targetObjectType, AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName, (OperationReasonInfo)null)
                    {
                        Id = id,
                        DataFetcher = dataFetcher
                    };
                }

                private readonly ILogRecordDataFetcher dataFetcher;
                private readonly AdmExecutionLogEntryCollectionConverter executionLogConverter =
                    new AdmExecutionLogEntryCollectionConverter(FieldExecutionLog);

                #region Field indexes in reader

                /// <summary>
                /// These indexes must follow the column order of the SELECT in CopyLogRecords.
                /// </summary>
                private const int FieldId = 0;
                private const int FieldStartTime = 1;
                private const int FieldCompletionTime = 2;
                private const int FieldCommandSender = 3;
                private const int FieldDescriptionXml = 4;
                private const int FieldExecutionLog = 5;
                private const int FieldTargetObjectGuid = 6;
                private const int FieldInitiatorAdsPath = 7;
                private const int FieldInitiatorName = 8;
                private const int FieldInitiatorSid = 9;
                private const int FieldInitiatorGuid = 10;
                private const int FieldInitiatorObjectClass = 11;
                private const int FieldState = 12;
                private const int FieldTargetObjectName = 13;
                private const int FieldTargetObjectType = 14;

                #endregion Field indexes in reader
            }

            /// <summary>
            /// Class is responsible for fetching operational data of a log record from old SQLite tables</summary>
            private class LegacyLogRecordDataFetcher : ILogRecordDataFetcher
            {
                /// <summary>
                /// Initializes a new instance of the <see cref="LegacyLogRecordDataFetcher"/> class.</summary>
                public LegacyLogRecordDataFetcher(ISqlQueryExecutor queryExecutor)
                {
                    this.queryExecutor = queryExecutor;
                }

                /// <inheritdoc />
                public IAdmExecutionLogEntryCollection LoadExecutionLog(int logRecordId)
                {
                    var converter = new AdmExecutionLogEntryCollectionConverter(0);

                    var parameters = new[]
                    {
                        new SqlQueryParameter(DbType.Int32, logRecordId)
                    };

                    IList<AdmExecutionLogEntryCollection> entries = queryExecutor.ExecuteSelectQuery(
                        "SELECT OperationExecutionLog FROM Operation WHERE OperationID = ?",
                        parameters, converter);

                    return entries.Count == 0
                        ? new AdmExecutionLogEntryCollection()
                        : entries[0];
                }

                /// <inheritdoc />
                public string[] LoadOperationTypes(int logRecordId)
                {
                    var parameters = new[]
                    {
                        new SqlQueryParameter(DbType.Int32, logRecordId)
                    };
                    var converter = new SingleColumnDataRecordConverter<string>(0);
                    // Rows are filtered on the link table's OperationID in the WHERE clause, so
                    // only types linked to the operation are returned.
                    return
                        queryExecutor.ExecuteSelectQuery(
                                "SELECT OperationTypeName FROM OperationType LEFT JOIN Operation2OperationType ON OperationType.OperationTypeID = Operation2OperationType.OperationTypeID WHERE Operation2OperationType.OperationID = ?",
                                parameters, converter)
                            .ToArray();
                }

                private readonly ISqlQueryExecutor queryExecutor;
            }

        }


        #region Class SyncDBConnection

        /// <summary>
        /// Serializes every database access in the process. The constructor takes a static monitor
        /// and holds it until Dispose, so only one open connection exists at a time across all
        /// provider instances. Monitor is re-entrant, so a thread already holding a
        /// SyncDBConnection can open another one: DoesColumnExist and AddColumn do this through the
        /// owner's helpers.
        /// </summary>
        private sealed class SyncDBConnection : IDbConnection, IDisposable
        {
            public SyncDBConnection(SQLiteAccessProvider provider)
            {
                // The lock is taken before the connection is created. If the connection fails to
                // open, the lock is released here, because Dispose will never run for a half-built
                // object.
                System.Threading.Monitor.Enter(syncRoot);
                try
                {
                    this.connection = provider.CreateConnection();
                }
                catch (Exception)
                {
                    System.Threading.Monitor.Exit(syncRoot);
                    // There is nothing to release on this path, so the finalizer is suppressed to
                    // keep it from calling Monitor.Exit a second time.
                    GC.SuppressFinalize(this);
                    throw;
                }
            }

            ~SyncDBConnection()
            {
                this.Dispose(false);
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            public IDbTransaction BeginTransaction()
            {
                return this.connection.BeginTransaction();
            }

            public IDbTransaction BeginTransaction(IsolationLevel il)
            {
                return this.connection.BeginTransaction(il);
            }

            /// <summary>
            /// Close releases the lock as well, because it goes through Dispose. The instance
            /// cannot be reopened after Close.
            /// </summary>
            public void Close()
            {
                this.Dispose();
            }

            public void ChangeDatabase(string databaseName)
            {
                this.connection.ChangeDatabase(databaseName);
            }

            public IDbCommand CreateCommand()
            {
                return this.connection.CreateCommand();
            }

            public void Open()
            {
                this.connection.Open();
            }

            public string ConnectionString
            {
                get
                {
                    return this.connection.ConnectionString;
                }
                set
                {
                    this.connection.ConnectionString = value;
                }
            }

            public int ConnectionTimeout
            {
                get
                {
                    return this.connection.ConnectionTimeout;
                }
            }

            public string Database
            {
                get
                {
                    return this.connection.Database;
                }
            }

            public ConnectionState State
            {
                get
                {
                    return this.connection.State;
                }
            }

            /// <summary>
            /// The disposed flag makes Monitor.Exit run at most once per instance. Each Enter is
            /// therefore matched by exactly one Exit, even when Dispose and Close are both called.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (!this.disposed)
                {
                    try
                    {
                        if (disposing)
                        {
                            this.connection.Dispose();
                            this.connection = null;
                        }
                    }
                    catch (DbException exc)
                    {
                        Logger.Log(Utils.SystemLog.LogMessagesService.ErrorDisposeConnection, exc);
                    }
                    finally
                    {
                        // The lock is released in finally, so a DbException raised while closing
                        // the underlying connection still frees the other waiters.
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                    this.disposed = true;
                }
            }

            private IDbConnection connection;

            private bool disposed;

            private static readonly object syncRoot = new object();
        }

        #endregion Class SyncDBConnection
    }
}
