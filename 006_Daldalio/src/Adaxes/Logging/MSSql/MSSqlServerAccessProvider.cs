/*
 * Stores and queries operation log records in a SQL Server database through an injected query
 * executor, using parameterized SQL text kept as constants at the end of the class. Insert hands
 * each record to the inherited InsertRecord overload. The four-argument override here resolves or
 * creates the Services row for the record's host name, caching it in adaxesServiceCache, then
 * writes one Operations row referring to Initiators and TargetObjects rows whose ids it receives.
 * The Try, Insert and Update overrides find, create and refresh those rows by SID, object GUID or
 * type name. Reads join Operations to Initiators, Services and TargetObjects and filter through
 * CreateWhereClause, using ROW_NUMBER paging when a page size is given.
 * EnsureDatabaseStructureCreated and the existence checks bring the schema up to date, and Remove
 * deletes old operations before pruning the rows they no longer reference.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Configuration;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Logging.MSSql
{
    /// <summary>
    /// Supplies the SQL Server dialect for the external log database. The base class receives the
    /// CREATE scripts through the Create...Query properties and the per-row lookup and insert steps
    /// through the protected overrides. All SQL runs either on the QueryExecutor given to the
    /// constructor or on an executor passed in explicitly.
    /// </summary>
    internal class MSSqlServerAccessProvider : ExternalDBAccessProvider
    {
        /// <summary>
        /// The executor is passed straight to the base class and is read back through QueryExecutor
        /// by every instance member that queries the database.
        /// </summary>
        public MSSqlServerAccessProvider(IExternalDBSqlQueryExecutor queryExecutor)
            : base(queryExecutor)
        {
        }

        /// <summary>
        /// IsIndexExist looks for this name on the Operations table. It must match the index name
        /// that CreateIndexOperationsServiceRefCompletionTimeSqlQuery creates; otherwise
        /// EnsureDatabaseStructureCreated would report the schema as outdated on every call.
        /// </summary>
        public const string IndexOperationsServiceRefCompletionTime = "IdxServiceRefCompletionTime";

        #region Implementation of ExternalDb Access Provider


        /// <summary>
        /// Each of these properties hands the base class the matching CREATE script constant.
        /// Operations has foreign keys to Services, Initiators and TargetObjects, and
        /// Operations2OperationTypes has foreign keys to Operations and OperationTypes, so those
        /// scripts succeed only once the tables they reference exist.
        /// </summary>
        protected override string CreateInitiatorsTableQuery
        {
            get { return CreateInitiatorsTableSqlQuery; }
        }

        protected override string CreateTargetObjectsTableQuery
        {
            get { return CreateTargetObjectsTableSqlQuery; }
        }

        protected override string CreateServicesTableQuery
        {
            get { return CreateServicesTableSqlQuery; }
        }

        protected override string CreateOperationsTableQuery
        {
            get { return CreateOperationsTableSqlQuery; }
        }

        protected override string CreateOperationTypesTableQuery
        {
            get { return CreateOperationTypesTableSqlQuery; }
        }

        protected override string CreateOperations2OperationTypesTableQuery
        {
            get { return CreateOperations2OperationTypesTableSqlQuery; }
        }

        /// <summary>
        /// Returns true when any part of the schema is missing or outdated. With checkOnly true it
        /// only reports; with false it also creates the missing parts. The result starts from the
        /// base check and is only ever raised to true here, never lowered, so a base result of true
        /// stands even when the index and both columns exist.
        /// </summary>
        public override bool EnsureDatabaseStructureCreated(bool checkOnly)
        {
            var result = base.EnsureDatabaseStructureCreated(checkOnly);
            // A database that lacks the combined ServiceRef/OperationCompletionTime index gets it
            // here. The script drops IdxServiceRef if present and creates the new index only if
            // absent, so running it a second time does no harm.
            if (!IsIndexExist(OperationsTable, IndexOperationsServiceRefCompletionTime))
            {
                result = true;
                if (!checkOnly)
                {
                    QueryExecutor.ExecuteNonQuery(
                        CreateIndexOperationsServiceRefCompletionTimeSqlQuery, null, 5);
                }
            }
            // Each reason column is checked on its own. A database that has OperationReason but
            // not OperationReasonLabel therefore gets only the second column added.
            if (!IsColumnExist(OperationsTable, "OperationReason"))
            {
                result = true;
                if (!checkOnly)
                {
                    // Uses the same NVARCHAR(MAX) type that CreateOperationsTableSqlQuery
                    // declares, so upgraded and newly created databases end up with identical
                    // columns.
                    AddColumn(OperationsTable, "OperationReason", "NVARCHAR(MAX)");
                }
            }
            if (!IsColumnExist(OperationsTable, "OperationReasonLabel"))
            {
                result = true;
                if (!checkOnly)
                {
                    // Uses the same NVARCHAR(255) type as the CREATE script.
                    AddColumn(OperationsTable, "OperationReasonLabel", "NVARCHAR(255)");
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the latest OperationCompletionTime written by the given service host. It returns
        /// DateTime.MinValue when the host has no Services row yet, and a null or empty host name
        /// throws before any query runs.
        /// </summary>
        public override DateTime GetLastRecordDateTime(string adaxesServiceHostName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(adaxesServiceHostName, "adaxesServiceHostName");
            Guid adaxesServiceId;
            // This uses the lookup only, not EnsureAdaxesServiceInserted, so asking about an
            // unknown host adds no Services row.
            if (!TryGetAdaxesServiceId(QueryExecutor, adaxesServiceHostName, out adaxesServiceId))
            {
                return DateTime.MinValue;
            }

            var parameters = new[]
                {
                    new SqlQueryParameter("ServiceId", adaxesServiceId)
                };

            // MAX is taken over only the rows whose ServiceRef is this host's id, so other hosts'
            // operations do not affect the result.
            DateTime result = QueryExecutor.ExecuteScalarQuery<DateTime>(
                SelectLastRecordDateTimeSqlQuery,
                parameters);

            // The DATETIME column carries no kind. SpecifyKind labels the value as UTC without
            // shifting it, so a stored 10:00 comes back as 10:00 with Kind set to Utc.
            return DateTime.SpecifyKind(result, DateTimeKind.Utc);
        }

        /// <summary>
        /// COUNT(*) on the primary key column yields 0 or 1, so any non-zero count means an
        /// operation with that id is present.
        /// </summary>
        public override bool DoesRecordExist(Guid recordId)
        {
            var parameters = new[]
                {
                    new SqlQueryParameter("OperationId", recordId)
                };

            int result = QueryExecutor.ExecuteScalarQuery<int>(
                SelectIsRecordExistSqlQuery,
                parameters);

            return result != 0;
        }

        /// <summary>
        /// Returns normally when the connected user is in the db_owner role and throws
        /// UserIsNotMemberRoleException otherwise. It writes nothing itself.
        /// </summary>
        public override void CanWriteToDatabase()
        {
            EnsureCurrentUserIdDBOwner();
        }

        /// <summary>
        /// Reads the OperationExecutionLog binary column of one operation, with the converter
        /// building a collection from column 0 of each row. An unknown id yields an empty
        /// collection rather than null.
        /// </summary>
        public override IAdmExecutionLogEntryCollection GetExecutionLog(Guid logRecordId)
        {
            var parameters = new[]
                {
                    new SqlQueryParameter("OperationId", logRecordId)
                };
            var executionLogConverter = new AdmExecutionLogEntryCollectionConverter(0);
            var executionLogs =
                QueryExecutor.ExecuteSelectQuery(SelectExecutionLogSqlQuery, parameters, executionLogConverter);

            if (executionLogs.Count == 0)
            {
                return new AdmExecutionLogEntryCollection();
            }
            // OperationID is the primary key, so at most one row can come back.
            return executionLogs[0];
        }

        /// <summary>
        /// Returns the distinct operation type names linked to the record through
        /// Operations2OperationTypes. An unknown id, or an operation with no links, gives an empty
        /// array.
        /// </summary>
        public override string[] GetOperationTypes(Guid logRecordId)
        {
            var parameters = new[]
                {
                    new SqlQueryParameter("OperationId", logRecordId)
                };
            var converter = new SingleColumnDataRecordConverter<string>(0);
            var result = QueryExecutor.ExecuteSelectQuery(SelectOperationTypesSqlQuery, parameters, converter);

            // The executor's result is copied into a new array of exactly its Count, so an empty
            // result gives a zero-length array rather than null.
            var stringArray = new string[result.Count];
            result.CopyTo(stringArray, 0);
            return stringArray;
        }

        /// <summary>
        /// Loads one full record together with its initiator, service host and target object, or
        /// returns null when no operation has that id.
        /// </summary>
        public override AdmLogRecord GetLogRecord(Guid logRecordId)
        {
            // Unlike the other lookups in this class, the id is sent as the 16-byte array from
            // Guid.ToByteArray with DbType.Binary rather than as a Guid value.
            var parameters = new List<SqlQueryParameter>
                {
                    new SqlQueryParameter(
                        "OperationID", DbType.Binary, logRecordId.ToByteArray())
                };
            // Initiators and Services are inner-joined because InitiatorRef and ServiceRef are NOT
            // NULL. TargetObjects is left-joined because TargetObjectRef may be NULL; such an
            // operation still comes back, with NULL target columns. The column list is the same
            // one GetRecords selects.
            const string queryText =
                    "SELECT "
                   + "OperationID, OperationStartTime, OperationCompletionTime, OperationCommandSender, "
                   + "OperationDescriptionXML, OpeartionState, OperationLogonComputer, ServiceHost, "
                   + "TargetObjectGuid, TargetObjectName, TargetObjectType, "
                   + "InitiatorGuid, InitiatorAdsPath, InitiatorName, InitiatorSID, InitiatorObjectClass, "
                   + "OperationReason, OperationReasonLabel"

                   + " FROM dbo.Operations"
                   + " INNER JOIN dbo.Initiators ON InitiatorRef=InitiatorID"
                   + " INNER JOIN dbo.Services ON ServiceRef=ServiceID"
                   + " LEFT JOIN dbo.TargetObjects ON TargetObjectRef = TargetObjectID"
                   + " WHERE OperationID = @OperationID";

            var logRecordConverter = new AdmLogRecordConverter(this);
            var operations = QueryExecutor.ExecuteSelectQuery(queryText, parameters, logRecordConverter);
            if (operations.Count > 0)
            {
                return operations[0];
            }
            return null;
        }

        /// <summary>
        /// Counts the operations that match the filters. It uses the same CreateWhereClause text as
        /// GetRecords, so the count agrees with the rows the pages return.
        /// </summary>
        public override int GetRecordCount(SearchParams requestParams)
        {
            if (requestParams == null)
            {
                throw new ArgumentNullException("requestParams");
            }
            var queryText = new StringBuilder();
            queryText.Append("SELECT COUNT(*) ");
            queryText.Append("FROM Operations ");

            // The WHERE text filters on TargetObjectGUID and InitiatorGUID, which belong to the
            // TargetObjects and Initiators tables. Each join is added only when its filter is set,
            // so the column resolves without joining tables the count does not otherwise need. The
            // inner join drops operations without a target object, which could not match a target
            // filter anyway.
            if (!requestParams.TargetObjectGuid.Equals(Guid.Empty))
            {
                queryText.Append("INNER JOIN TargetObjects ON TargetObjectRef=TargetObjectID ");
            }
            if (!requestParams.InitiatorGuid.Equals(Guid.Empty))
            {
                queryText.Append("INNER JOIN Initiators ON InitiatorRef = InitiatorID ");
            }

            // CreateWhereClause fills this list with one parameter for each condition it adds.
            var queryParams = new List<SqlQueryParameter>();

            string whereClause = CreateWhereClause(requestParams, queryParams);
            queryText.Append(whereClause);

            int recordCount = QueryExecutor.ExecuteScalarQuery<int>(queryText.ToString(), queryParams);
            return recordCount;
        }

        /// <summary>
        /// Returns one page of matching records, or all of them when PageSize is 0, sorted by the
        /// requested column and direction.
        /// </summary>
        public override IList<AdmLogRecord> GetRecords(SearchParams requestParams, int pageIndex)
        {
            if (requestParams == null)
            {
                throw new ArgumentNullException("requestParams");
            }
            // OperationStartTime is the fallback for any sort property the switch does not list.
            // The ORDER BY text only ever receives one of these four fixed column names.
            string orderColumn = "OperationStartTime";
            switch (requestParams.Sort.PropertyName)
            {
                case ADM_SORTPROPERTYNAME_ENUM.ADM_SORTPROPERTYNAME_TIME:
                    orderColumn = "OperationStartTime";
                    break;

                case ADM_SORTPROPERTYNAME_ENUM.ADM_SORTPROPERTYNAME_COMMANDSENDER:
                    orderColumn = "OperationCommandSender";
                    break;

                case ADM_SORTPROPERTYNAME_ENUM.ADM_SORTPROPERTYNAME_RESULT:
                    // Sorting by result orders by the integer OpeartionState column.
                    orderColumn = "OpeartionState";
                    break;

                case ADM_SORTPROPERTYNAME_ENUM.ADM_SORTPROPERTYNAME_INITIATOR:
                    // InitiatorName comes from the Initiators table, which both query forms join.
                    orderColumn = "InitiatorName";
                    break;
            }

            string direction;
            // Any direction other than ascending, including an unexpected enum value, sorts
            // descending.
            if (requestParams.Sort.Direction == ADM_SORTDIRECTION_ENUM.ADM_SORTDIRECTION_ASCENDING)
            {
                direction = Asc; //Ascending
            }
            else
            {
                direction = Desc; //Descending
            }

            // add a tie breaking sort column if we didnt sort by the start date
            string secondarySort = null;
            // Without a second key, rows with equal names or states could come back in any order,
            // and ROW_NUMBER paging could then repeat or skip rows between pages. When the primary
            // sort is already the start time, a second key would add nothing.
            if (orderColumn != "OperationStartTime")
            {
                secondarySort = ", OperationStartTime ASC";
            }

            string queryText;
            List<SqlQueryParameter> queryParams = new List<SqlQueryParameter>();
            // The column list is shared by both query forms and matches the list GetLogRecord
            // selects, so AdmLogRecordConverter receives the same columns in every query.
            const string selectColumns = "SELECT "
                   + "OperationID, OperationStartTime, OperationCompletionTime, OperationCommandSender, "
                   + "OperationDescriptionXML, OpeartionState, OperationLogonComputer, ServiceHost, "
                   + "TargetObjectGuid, TargetObjectName, TargetObjectType, "
                   + "InitiatorGuid, InitiatorAdsPath, InitiatorName, InitiatorSID, InitiatorObjectClass, "
                   + "OperationReason, OperationReasonLabel";
            // The {3} slot takes the WHERE text from CreateWhereClause, which is either empty or
            // begins with a space. Keeping it inside the FROM part lets the paged query filter
            // inside its subquery before any rows are numbered.
            const string fromClause = " FROM dbo.Operations"
                   + " INNER JOIN dbo.Initiators ON InitiatorRef=InitiatorID"
                   + " INNER JOIN dbo.Services ON ServiceRef=ServiceID"
                   + " LEFT JOIN dbo.TargetObjects ON TargetObjectRef = TargetObjectID"
                   + " {3} ";
            // The {0}, {1} and {2} slots take the sort column, the direction and the optional
            // tie-breaker. The tie-breaker is either null, which formats as nothing, or begins
            // with a comma.
            const string getAll = selectColumns
                   + fromClause
                   + "ORDER BY {0} {1}{2}";

            // A page size of 0 means no paging: pageIndex is ignored and every matching row is
            // returned.
            if (requestParams.PageSize == 0)
            {
                string whereClause = CreateWhereClause(requestParams, queryParams);
                queryText = string.Format(CultureInfo.InvariantCulture,
                    getAll, orderColumn, direction, secondarySort, whereClause);
            }
            else
            {
                string whereClause = CreateWhereClause(requestParams, queryParams);

                // Row numbers are 1-based and the upper bound is exclusive. With pageIndex 2 and
                // PageSize 50, MinRowNumber is 101 and MaxRowNumber is 151, so rows 101 to 150
                // come back; pageIndex counts from 0.
                int minRowNumber = pageIndex * requestParams.PageSize + 1;
                int maxRowNumber = minRowNumber + requestParams.PageSize;


                queryParams.Add(new SqlQueryParameter("MinRowNumber", minRowNumber));
                queryParams.Add(new SqlQueryParameter("MaxRowNumber", maxRowNumber));

                // ROW_NUMBER numbers the rows using the same ORDER BY the unpaged form uses. The
                // outer ORDER BY RowNumber keeps the page in that order, because rows selected
                // from a subquery have no guaranteed order otherwise.
                queryText = string.Format(
                    CultureInfo.InvariantCulture,
                    "SELECT * FROM " +
                    "(" +
                    selectColumns +
                    ", ROW_NUMBER() OVER (ORDER BY {0} {1}{2}) AS RowNumber" +
                    fromClause +
                    ") AS RowConstrainedResult " +
                    "WHERE RowNumber >= @MinRowNumber AND RowNumber < @MaxRowNumber " +
                    "ORDER BY RowNumber",
                    orderColumn,
                    direction,
                    secondarySort,
                    whereClause);
            }

            var converter = new AdmLogRecordConverter(this);
            var operations = QueryExecutor.ExecuteSelectQuery(queryText, queryParams, converter);

            return operations;
        }

        /// <summary>
        /// Rejects a null record, then hands it to the inherited two-argument InsertRecord together
        /// with the QueryExecutor.
        /// </summary>
        public override void Insert(AdmLogRecord record)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            InsertRecord(QueryExecutor, record);
        }

        /// <summary>
        /// Each record goes through its own InsertRecord call, in list order. Only the list itself
        /// is checked for null here, not its elements.
        /// </summary>
        public override void Insert(IList<AdmLogRecord> records)
        {
            if (records == null)
            {
                throw new ArgumentNullException("records");
            }

            foreach (var r in records)
            {
                InsertRecord(QueryExecutor, r);
            }
        }

        /// <summary>
        /// Deletes operations that started at or before thresholdDate, then deletes initiators and
        /// target objects no longer referenced by any operation, and finally lets the base class do
        /// its own removal.
        /// </summary>
        public override void Remove(DateTime thresholdDate)
        {
            var parameters = new[]
                {
                    new SqlQueryParameter("DateThreshold", thresholdDate)
                };

            // This deletion must run first. The foreign keys from Operations block deleting
            // initiators or target objects that are still referenced, and the orphan queries find
            // rows only once the old operations are gone. Link rows in Operations2OperationTypes
            // are removed with their operations through ON DELETE CASCADE.
            QueryExecutor.ExecuteNonQuery(RemoveOperationsSqlQuery, parameters);
            QueryExecutor.ExecuteNonQuery(RemoveOrphanedInitiators, null);
            QueryExecutor.ExecuteNonQuery(RemoveOrphanedTargetObjects, null);
            base.Remove(thresholdDate);
        }

        /// <summary>
        /// Writes the Operations row for a record whose initiator and target object ids are
        /// supplied by the caller, and returns the operation id it used.
        /// </summary>
        protected override Guid InsertRecord(
            ISqlQueryExecutor queryExecutor,
            AdmLogRecord record,
            Guid initiatorId,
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

            Guid adaxesServiceId;
            // The service id for each host name stays cached for the provider's lifetime. Only the
            // first record from a host queries its Services row, and inserts one if needed.
            if (!adaxesServiceCache.TryGetValue(record.AdaxesServiceHostName, out adaxesServiceId))
            {
                adaxesServiceId = EnsureAdaxesServiceInserted(queryExecutor, record.AdaxesServiceHostName);
                adaxesServiceCache.SetValue(record.AdaxesServiceHostName, adaxesServiceId);
            }

            // A record that already carries an OperationId keeps it, so writing the same operation
            // twice would violate the PKOperations primary key. An empty id gets a fresh Guid.
            var recordId = record.OperationId != Guid.Empty ? record.OperationId : Guid.NewGuid();
            var parameters = new List<SqlQueryParameter>();

            parameters.Add(new SqlQueryParameter("Id", recordId));
            parameters.Add(new SqlQueryParameter("ServiceId", adaxesServiceId));
            parameters.Add(new SqlQueryParameter("InitiatorId", initiatorId));
            parameters.Add(new SqlQueryParameter("TargetObjectId", targetObjectId));
            parameters.Add(new SqlQueryParameter("StartTime", record.StartTime));
            parameters.Add(new SqlQueryParameter("CompletionTime", record.CompletionTime));
            parameters.Add(new SqlQueryParameter("CommandSender", record.CommandSender));
            parameters.Add(new SqlQueryParameter("DescriptionXML", record.DescriptionXml));
            parameters.Add(new SqlQueryParameter("State", record.State));

            // The execution log is stored as bytes in the VARBINARY(MAX) column. The cast requires
            // GetExecutionLog to return an AdmExecutionLogEntryCollection; any other
            // implementation throws InvalidCastException. ToArray copies the whole buffer
            // regardless of the stream position.
            using (var stream = new MemoryStream())
            {
                ((AdmExecutionLogEntryCollection)record.GetExecutionLog()).Serialize(stream);
                parameters.Add(new SqlQueryParameter("ExecutionLog", stream.ToArray()));
            }

            // record.Initiator must be set. LogonComputer is stored on the operation rather than
            // on the Initiators row, so each operation keeps the computer it came from.
            parameters.Add(new SqlQueryParameter("LogonComputer", record.Initiator.LogonComputer));
            parameters.Add(new SqlQueryParameter("OperationReason", record.OperationReason));
            parameters.Add(new SqlQueryParameter("OperationReasonLabel", record.OperationReasonLabel));

            queryExecutor.ExecuteNonQuery(InsertOperationSqlQuery, parameters);
            return recordId;
        }

        /// <summary>
        /// Looks an initiator up by its binary SID, a column that InsertInitiator writes and
        /// UpdateInitiator never changes. It returns the first matching id, or false with
        /// Guid.Empty.
        /// </summary>
        protected override bool TryGetInitiatorId(ISqlQueryExecutor queryExecutor, AdmInitiator initiator, out Guid initiatorId)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }
            if (initiator == null)
            {
                throw new ArgumentNullException("initiator");
            }

            var sidBinary = initiator.SidBinaryForm;
            var parameters = new[]
                {
                    new SqlQueryParameter("Sid", sidBinary)
                };

            var converter = new SingleColumnDataRecordConverter<Guid>(0);
            var result = queryExecutor.ExecuteSelectQuery(SelectInitiatorIdSqlQuery, parameters, converter);
            if (result.Count > 0)
            {
                initiatorId = result[0];
                return true;
            }
            initiatorId = Guid.Empty;
            return false;
        }

        /// <summary>
        /// Refreshes the ADS path, name, GUID and object class of an existing initiator row. The
        /// SID is left unchanged because it is the lookup key.
        /// </summary>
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

            var parameters = new[]
                {
                    new SqlQueryParameter("AdsPath", initiator.AdsPath),
                    new SqlQueryParameter("Name", initiator.Name),
                    new SqlQueryParameter("Guid", initiator.GuidBinaryForm),
                    new SqlQueryParameter("ObjectClass", initiator.ObjectClass),
                    new SqlQueryParameter("Id", initiatorId)
                };

            queryExecutor.ExecuteNonQuery(UpdateInitiatorSqlQuery, parameters);
        }

        /// <summary>
        /// Creates an Initiators row with a new Guid as its id and returns that id. The object's
        /// own GUID is stored separately, in InitiatorGuid.
        /// </summary>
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

            var id = Guid.NewGuid();
            var parameters = new[]
                {
                    new SqlQueryParameter("Id", id),
                    new SqlQueryParameter("AdsPath", initiator.AdsPath),
                    new SqlQueryParameter("Name", initiator.Name),
                    new SqlQueryParameter("Sid", initiator.SidBinaryForm),
                    new SqlQueryParameter("Guid", initiator.GuidBinaryForm),
                    new SqlQueryParameter("ObjectClass", initiator.ObjectClass)
                };

            queryExecutor.ExecuteNonQuery(InsertInitiatorSqlQuery, parameters);

            return id;
        }

        /// <summary>
        /// Target objects are matched by their object GUID. A record without one returns false
        /// without running a query.
        /// </summary>
        protected override bool TryGetTargetObjectId(ISqlQueryExecutor queryExecutor, AdmLogRecord record, out Guid targetObjectId)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            if (record.TargetObjectGuidInternal == Guid.Empty)
            {
                targetObjectId = Guid.Empty;
                return false;
            }

            var parameters = new[]
                {
                    new SqlQueryParameter("Guid", record.TargetObjectGuidInternal)
                };

            var converter = new SingleColumnDataRecordConverter<Guid>(0);
            var result = queryExecutor.ExecuteSelectQuery(SelectTargetObjectIdSqlQuery, parameters, converter);
            if (result.Count > 0)
            {
                targetObjectId = result[0];
                return true;
            }
            targetObjectId = Guid.Empty;
            return false;
        }

        protected override void UpdateTargetObject(ISqlQueryExecutor queryExecutor, AdmLogRecord record, Guid targetObjectId)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }
            // An empty id means there is no row to update, so nothing is sent to the database.
            if (targetObjectId == Guid.Empty)
            {
                return;
            }

            var parameters = new[]
                {
                    new SqlQueryParameter("Name", record.TargetObjectName),
                    new SqlQueryParameter("ObjectType", record.TargetObjectType),
                    new SqlQueryParameter("Id", targetObjectId)
                };

            queryExecutor.ExecuteNonQuery(UpdateTargetObjectSqlQuery, parameters);
        }

        /// <summary>
        /// Creates a TargetObjects row with a new id. An empty object GUID is stored as NULL, which
        /// TryGetTargetObjectId never looks up, so each such record gets its own row.
        /// </summary>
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

            var id = Guid.NewGuid();
            var parameters = new[]
                {
                    new SqlQueryParameter("Id", id),
                    new SqlQueryParameter(
                        "Guid", record.TargetObjectGuidInternal == Guid.Empty ? null : (object)record.TargetObjectGuidInternal),
                    new SqlQueryParameter("Name", record.TargetObjectName),
                    new SqlQueryParameter("ObjectType", record.TargetObjectType)
                };

            queryExecutor.ExecuteNonQuery(InsertTargetObjectSqlQuery, parameters);

            return id;
        }

        /// <summary>
        /// Finds an operation type by its exact name and returns the first match, or false with
        /// Guid.Empty. A null or empty name throws before any query runs.
        /// </summary>
        protected override bool TryGetOperationTypeId(
            ISqlQueryExecutor queryExecutor,
            string operationTypeName,
            out Guid operationTypeId)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }
            ExceptionHelper.ThrowIfNullOrEmpty(operationTypeName, "operationTypeName");

            var parameters = new[]
            {
                new SqlQueryParameter("Name", operationTypeName)
            };

            var converter =
                    new SingleColumnDataRecordConverter<Guid>(0);
            var result = queryExecutor.ExecuteSelectQuery(SelectOperationTypeIdSqlQuery, parameters, converter);

            if (result.Count > 0)
            {
                operationTypeId = result[0];
                return true;
            }
            operationTypeId = Guid.Empty;
            return false;

        }

        /// <summary>
        /// Creates an OperationTypes row with a new id and returns it. The name must fit the
        /// VARCHAR(50) OperationTypeName column.
        /// </summary>
        protected override Guid InsertOperationType(ISqlQueryExecutor queryExecutor, string operationTypeName)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }
            ExceptionHelper.ThrowIfNullOrEmpty(operationTypeName, "operationTypeName");

            var id = Guid.NewGuid();
            var parameters = new[]
                { new SqlQueryParameter("Id", id),  new SqlQueryParameter("Name", operationTypeName) };

            queryExecutor.ExecuteNonQuery(InsertOperationTypeSqlQuery, parameters);
            return id;
        }

        /// <summary>
        /// Links one operation to one type. The primary key over both columns means the same pair
        /// cannot be inserted twice, and the foreign keys require both ids to exist already.
        /// </summary>
        protected override void InsertOperation2OperationTypeLink(ISqlQueryExecutor queryExecutor,
            Guid operationId, Guid operationTypeId)
        {
            if (queryExecutor == null)
            {
                throw new ArgumentNullException("queryExecutor");
            }
            var parameters = new[]
                { new SqlQueryParameter("OperationId", operationId), new SqlQueryParameter("OperationTypeId", operationTypeId) };

            queryExecutor.ExecuteNonQuery(InsertOperation2OperationTypeSqlQuery, parameters);
        }

        /// <summary>
        /// Counts tables with that name in the dbo schema through INFORMATION_SCHEMA. The name is
        /// passed without a dbo prefix, because the schema is fixed in the query.
        /// </summary>
        protected override bool IsTableExist(string tableName)
        {
            var parameters = new[]
                {
                    new SqlQueryParameter("TableName", tableName),
                };
            var rowCount = QueryExecutor.ExecuteScalarQuery<int>(TableExistSqlQuery, parameters);
            return rowCount > 0;
        }

        /// <summary>
        /// The table name gets a dbo prefix for OBJECT_ID. For an unknown table OBJECT_ID returns
        /// NULL, the comparison matches nothing and the count is 0.
        /// </summary>
        protected override bool IsColumnExist(string tableName, string columnName)
        {
            var parameters = new[]
                {
                    new SqlQueryParameter("TableName", "dbo." + tableName),
                    new SqlQueryParameter("ColumnName", columnName),
                };
            var rowCount = QueryExecutor.ExecuteScalarQuery<int>(ColumnExistSqlQuery, parameters);
            return rowCount > 0;
        }

        /// <summary>
        /// Works the same way as IsColumnExist but against sys.indexes, so a missing table also
        /// reads as a missing index.
        /// </summary>
        protected override bool IsIndexExist(string tableName, string indexName)
        {
            var parameters = new[]
                {
                    new SqlQueryParameter("TableName", "dbo." + tableName),
                    new SqlQueryParameter("IndexName", indexName),
                };
            var rowCount = QueryExecutor.ExecuteScalarQuery<int>(IndexExistSqlQuery, parameters);
            return rowCount > 0;
        }
        #endregion

        #region Implementation

        private static string CreateWhereClause(LogRequestParams requestParams, List<SqlQueryParameter> queryParams)
        {
            var whereList = new List<string>();
            if (requestParams.StartDateTime != DateTime.MinValue)
            {
                whereList.Add("(OperationStartTime >= @StartDateTime)");
                queryParams.Add(new SqlQueryParameter("StartDateTime", requestParams.StartDateTime));
            }
            if (requestParams.EndDateTime != DateTime.MinValue)
            {
                whereList.Add("(OperationStartTime <= @EndDateTime)");
                queryParams.Add(new SqlQueryParameter("EndDateTime", requestParams.EndDateTime));
            }
            // TargetObjectGUID and InitiatorGUID belong to joined tables. Callers must join
            // TargetObjects and Initiators whenever these filters are set, as GetRecordCount does.
            if (!requestParams.TargetObjectGuid.Equals(Guid.Empty))
            {
                whereList.Add("(TargetObjectGUID = @TargetObjectGuid)");
                queryParams.Add(new SqlQueryParameter("TargetObjectGuid", requestParams.TargetObjectGuid));
            }
            if (!requestParams.InitiatorGuid.Equals(Guid.Empty))
            {
                whereList.Add("(InitiatorGUID = @InitiatorGuid)");
                queryParams.Add(new SqlQueryParameter("InitiatorGuid", requestParams.InitiatorGuid));
            }

            if (!string.IsNullOrEmpty(requestParams.CommandSender))
            {
                whereList.Add("(OperationCommandSender = @OperationCommandSender)");
                queryParams.Add(new SqlQueryParameter("OperationCommandSender", requestParams.CommandSender));
            }

            if (whereList.Count <= 0)
            {
                return String.Empty;
            }
            return " WHERE " + String.Join(" AND ", whereList.ToArray());
        }

        /// <summary>
        /// Returns the id of the Services row for the host, inserting a row with a fresh id when
        /// none exists.
        /// </summary>
        private static Guid EnsureAdaxesServiceInserted(ISqlQueryExecutor queryExecutor, string adaxesServiceHostName)
        {
            Guid adaxesServiceId;
            if (TryGetAdaxesServiceId(queryExecutor, adaxesServiceHostName, out adaxesServiceId))
            {
                return adaxesServiceId;
            }
            return InsertAdaxesService(queryExecutor, adaxesServiceHostName);
        }

        /// <summary>
        /// Returns the first ServiceID whose ServiceHost equals the host name, or false with
        /// Guid.Empty.
        /// </summary>
        private static bool TryGetAdaxesServiceId(
            ISqlQueryExecutor queryExecutor,
            string adaxesServiceHostName,
            out Guid adaxesServiceId)
        {
            var parameters = new[]
                {
                    new SqlQueryParameter("Host", adaxesServiceHostName)
                };

            var converter = new SingleColumnDataRecordConverter<Guid>(0);
            var result = queryExecutor.ExecuteSelectQuery(SelectServiceIdSqlQuery, parameters, converter);
            if (result.Count > 0)
            {
                adaxesServiceId = result[0];
                return true;
            }
            adaxesServiceId = Guid.Empty;
            return false;
        }

        /// <summary>
        /// The new row's id is generated here rather than by the database, so it can be returned
        /// without reading the row back.
        /// </summary>
        private static Guid InsertAdaxesService(ISqlQueryExecutor queryExecutor, string adaxesServiceHostName)
        {
            var newId = Guid.NewGuid();
            var parameters = new[]
                {
                    new SqlQueryParameter("Id", newId),
                    new SqlQueryParameter("Host", adaxesServiceHostName)
                };
            queryExecutor.ExecuteNonQuery(InsertServiceSqlQuery, parameters);
            return newId;
        }

        /// <summary>
        /// IS_MEMBER returns 1 when the current user is in the role and 0 when not. Only a 0 raises
        /// the exception, whose message names the database, the user and the role.
        /// </summary>
        private void EnsureCurrentUserIdDBOwner()
        {
            var parameters = new[]
                {
                    new SqlQueryParameter("RoleName", "db_owner")
                };
            var result = QueryExecutor.ExecuteScalarQuery<int>(SelectIsMemberSqlQuery, parameters);
            if (result == 0)
            {
                throw new UserIsNotMemberRoleException(string.Format(CultureInfo.CurrentCulture,
                    LoggingStrings.ErrorUserDBUserNotInRoleTemplate,
                    QueryExecutor.Database,
                    QueryExecutor.UserName,
                    "db_owner"));
            }
        }

        /// <summary>
        /// The statement is built as text because table names, column names and types cannot be
        /// passed as query parameters. The only callers pass OperationsTable with fixed column
        /// names and types.
        /// </summary>
        private void AddColumn(string tableName, string columnName, string columnType)
        {
            string query = $"ALTER TABLE {tableName} ADD {columnName} {columnType}";
            QueryExecutor.ExecuteNonQuery(query, new List<SqlQueryParameter>());
        }

        #endregion

        #region Constants

        /// <summary>
        /// Creates Operations with its foreign keys and all its indexes in one batch. This includes
        /// the ServiceRef/OperationCompletionTime index, built by the same script that
        /// EnsureDatabaseStructureCreated runs when that index is missing, so new and upgraded
        /// databases share it. OperationID is a nonclustered primary key, and TargetObjectRef is
        /// the only reference column that allows NULL.
        /// </summary>
        public static readonly string CreateOperationsTableSqlQuery =
            "CREATE TABLE dbo.Operations (OperationID UNIQUEIDENTIFIER ROWGUIDCOL, ServiceRef UNIQUEIDENTIFIER NOT NULL, InitiatorRef UNIQUEIDENTIFIER NOT NULL, " +
            "TargetObjectRef UNIQUEIDENTIFIER NULL, OperationStartTime DATETIME, OperationCompletionTime DATETIME, OperationCommandSender VARCHAR(10), " +
            "OperationDescriptionXML NVARCHAR(MAX), OpeartionState INTEGER NOT NULL, OperationExecutionLog VARBINARY(MAX), OperationLogonComputer NVARCHAR(50), OperationReason NVARCHAR(MAX), " +
            "OperationReasonLabel NVARCHAR(255), " +
            "CONSTRAINT PKOperations PRIMARY KEY NONCLUSTERED (OperationID), " +
            "CONSTRAINT FKServiceRef FOREIGN KEY (ServiceRef) REFERENCES dbo.Services(ServiceID), " +
            "CONSTRAINT FKInitiatorRef FOREIGN KEY (InitiatorRef) REFERENCES dbo.Initiators(InitiatorID), " +
            "CONSTRAINT FKTargetObjectRef FOREIGN KEY (TargetObjectRef) REFERENCES dbo.TargetObjects(TargetObjectID));" +
            CreateIndexOperationsServiceRefCompletionTimeSqlQuery +
            "CREATE INDEX IdxInitiatorRef ON dbo.Operations (InitiatorRef);" +
            "CREATE INDEX IdxTargetObjectRef ON dbo.Operations (TargetObjectRef);" +
            "CREATE INDEX IdxStartTime ON dbo.Operations (OperationStartTime);" +
            "CREATE INDEX IdxCompletionTime ON dbo.Operations (OperationCompletionTime);";


        /// <summary>
        /// Query for checking that table already exists.
        /// </summary>
        public const string TableExistSqlQuery =
            "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = @TableName";

        /// <summary>
        /// Query for checking that column already exists. 
        /// </summary>
        public const string ColumnExistSqlQuery =
            "SELECT COUNT(*) FROM sys.columns WHERE object_id = OBJECT_ID(@TableName) AND name = @ColumnName;";

        /// <summary>
        /// Query for checking that index already exists.
        /// </summary>
        public const string IndexExistSqlQuery =
            "SELECT COUNT(*) FROM sys.indexes WHERE object_id = OBJECT_ID(@TableName) AND name = @IndexName;";

        /// <summary>
        /// Query for creating Initiators table.
        /// </summary>
        public const string CreateInitiatorsTableSqlQuery =
            "CREATE TABLE dbo.Initiators(InitiatorID UNIQUEIDENTIFIER ROWGUIDCOL, InitiatorAdsPath NVARCHAR(255), InitiatorName NVARCHAR(255), InitiatorSid VARBINARY(255) NOT NULL, InitiatorGuid UNIQUEIDENTIFIER, InitiatorObjectClass VARCHAR(60) NULL,"
            + "CONSTRAINT PKInitiators PRIMARY KEY NONCLUSTERED (InitiatorID)); CREATE INDEX IdxInitiatorSid ON dbo.Initiators (InitiatorSid);"
            + "CREATE INDEX IdxInitiatorGuid ON dbo.Initiators (InitiatorGuid);";

        /// <summary>
        /// Query for creating TargetObjects table.
        /// </summary>
        public const string CreateTargetObjectsTableSqlQuery =
            "CREATE TABLE dbo.TargetObjects (TargetObjectID UNIQUEIDENTIFIER ROWGUIDCOL, TargetObjectName NVARCHAR(255), TargetObjectType VARCHAR(60), TargetObjectGuid UNIQUEIDENTIFIER, "
            + "CONSTRAINT PKTargetObjects PRIMARY KEY NONCLUSTERED(TargetObjectID)); CREATE INDEX IdxTargetObjectGuid ON dbo.TargetObjects (TargetObjectGuid);";

        /// <summary>
        /// Query for creating Services table.
        /// </summary>
        public const string CreateServicesTableSqlQuery =
            "CREATE TABLE dbo.Services (ServiceID UNIQUEIDENTIFIER ROWGUIDCOL, ServiceHost VARCHAR(255) NOT NULL, CONSTRAINT PKServices PRIMARY KEY NONCLUSTERED(ServiceID) )";

        /// <summary>
        /// Query for creating the index on service reference and completion time.
        /// </summary>
        public const string CreateIndexOperationsServiceRefCompletionTimeSqlQuery = @"
            IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IdxServiceRef' AND object_id = OBJECT_ID('dbo.Operations'))
            BEGIN
                DROP INDEX IdxServiceRef ON dbo.Operations;
            END;

            IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IdxServiceRefCompletionTime' AND object_id = OBJECT_ID('dbo.Operations'))
            BEGIN
                CREATE INDEX IdxServiceRefCompletionTime ON dbo.Operations (ServiceRef, OperationCompletionTime DESC);
            END;";

        /// <summary>
        /// Query for creating OperationTypes table.
        /// </summary>
        public const string CreateOperationTypesTableSqlQuery =
            "CREATE TABLE dbo.OperationTypes (OperationTypeID UNIQUEIDENTIFIER ROWGUIDCOL, OperationTypeName varchar(50) NOT NULL, CONSTRAINT PKOperationTypes PRIMARY KEY NONCLUSTERED(OperationTypeID))";

        /// <summary>
        /// Query for creating Operations2OperationType table.
        /// </summary>
        public const string CreateOperations2OperationTypesTableSqlQuery =
            "CREATE TABLE dbo.Operations2OperationTypes (OperationTypeRef UNIQUEIDENTIFIER, OperationRef UNIQUEIDENTIFIER, CONSTRAINT PKOperations2OperationTypes PRIMARY KEY(OperationTypeRef, OperationRef), " +
            "CONSTRAINT FKOperationTypeRef FOREIGN KEY (OperationTypeRef) REFERENCES dbo.OperationTypes(OperationTypeID), " +
            "CONSTRAINT FKOperationRef FOREIGN KEY (OperationRef) REFERENCES dbo.Operations(OperationID) ON DELETE CASCADE);" +
            "CREATE INDEX IdxOperationTypeRef ON dbo.Operations2OperationTypes (OperationTypeRef)" +
            "CREATE INDEX IdxOperationRef ON dbo.Operations2OperationTypes (OperationRef)";

        /// <summary>
        /// Query for retrieving initiator Id.
        /// </summary>
        public const string SelectInitiatorIdSqlQuery =
            "SELECT InitiatorID FROM Initiators WHERE InitiatorSid=@Sid";

        /// <summary>
        /// Query for updating initiator record.
        /// </summary>
        public const string UpdateInitiatorSqlQuery =
            "UPDATE dbo.Initiators SET InitiatorAdsPath=@AdsPath, InitiatorName =@Name, InitiatorGUID=@Guid, InitiatorObjectClass =@ObjectClass WHERE (InitiatorID = @Id)";

        /// <summary>
        /// Query for inserting a new initiator record.
        /// </summary>
        public const string InsertInitiatorSqlQuery =
            "INSERT INTO dbo.Initiators (InitiatorID, InitiatorAdsPath, InitiatorName, InitiatorSid, InitiatorGuid, InitiatorObjectClass) VALUES (@Id, @AdsPath, @Name, @Sid, @Guid, @ObjectClass)";

        /// <summary>
        /// Query for retrieving target object Id.
        /// </summary>
        public const string SelectTargetObjectIdSqlQuery =
            "SELECT TargetObjectID FROM dbo.TargetObjects WHERE TargetObjectGuid=@Guid";

        /// <summary>
        /// Query for updating target object record.
        /// </summary>
        public const string UpdateTargetObjectSqlQuery =
            "UPDATE dbo.TargetObjects SET TargetObjectName = @Name, TargetObjectType=@ObjectType WHERE (TargetObjectID = @Id)";

        /// <summary>
        /// Query for inserting a new target object record.
        /// </summary>
        public const string InsertTargetObjectSqlQuery =
            "INSERT INTO dbo.TargetObjects (TargetObjectID, TargetObjectGuid, TargetObjectName, TargetObjectType) VALUES (@Id, @Guid, @Name, @ObjectType)";

        /// <summary>
        /// Query for retrieving Adaxes service Id.
        /// </summary>
        public const string SelectServiceIdSqlQuery =
            "SELECT ServiceID FROM dbo.Services WHERE ServiceHost=@Host";

        /// <summary>
        /// Query for inserting a new Adaxes service record.
        /// </summary>
        public const string InsertServiceSqlQuery =
            "INSERT INTO dbo.Services (ServiceID, ServiceHost) VALUES (@Id, @Host)";

        /// <summary>
        /// Query for inserting a new operation record.
        /// </summary>
        public const string InsertOperationSqlQuery =
            "INSERT INTO dbo.Operations (OperationID, ServiceRef, InitiatorRef, TargetObjectRef, OperationStartTime, OperationCompletionTime, "
            +
            "OperationCommandSender, OperationDescriptionXML, OpeartionState, OperationExecutionLog, OperationLogonComputer, OperationReason, OperationReasonLabel) "
            +
            "VALUES (@Id, @ServiceId, @InitiatorId, @TargetObjectId, @StartTime, @CompletionTime, "
            +
            "@CommandSender, @DescriptionXML, @State, @ExecutionLog, @LogonComputer, @OperationReason, @OperationReasonLabel)";

        /// <summary>
        /// Query for retrieving operation type Id.
        /// </summary>
        public const string SelectOperationTypeIdSqlQuery = "SELECT OperationTypeID FROM dbo.OperationTypes WHERE OperationTypeName=@Name";

        /// <summary>
        /// Query for inserting a new operation type record.
        /// </summary>
        public const string InsertOperationTypeSqlQuery = "INSERT INTO dbo.OperationTypes (OperationTypeID, OperationTypeName) VALUES (@Id, @Name)";

        /// <summary>
        /// Query for inserting a new link between operation and operation type.
        /// </summary>
        public const string InsertOperation2OperationTypeSqlQuery =
            "INSERT INTO Operations2OperationTypes(OperationRef, OperationTypeRef) VALUES (@OperationId, @OperationTypeId)";

        /// <summary>
        /// Query for retrieving the latest operation date time.
        /// </summary>
        public const string SelectLastRecordDateTimeSqlQuery =
            "SELECT MAX(OperationCompletionTime) FROM dbo.Operations WHERE ServiceRef=@ServiceId";

        /// <summary>
        /// Query for checking if record with specified Id already exists.
        /// </summary>
        public const string SelectIsRecordExistSqlQuery =
            "SELECT COUNT(*) FROM dbo.Operations WHERE OperationID=@OperationId";

        /// <summary>
        /// Query for retrieving the result of IS_MEMBER function.
        /// </summary>
        public const string SelectIsMemberSqlQuery =
            "SELECT IS_MEMBER(@RoleName)";

        /// <summary>
        /// Query for getting the execution log of an operation.
        /// </summary>
        public const string SelectExecutionLogSqlQuery =
            "SELECT OperationExecutionLog FROM Operations WHERE OperationID = @OperationId";

        /// <summary>
        /// Query for getting operation type names.
        /// </summary>
        public const string SelectOperationTypesSqlQuery =
            "SELECT DISTINCT (OperationTypeName) FROM dbo.OperationTypes INNER JOIN dbo.Operations2OperationTypes ON OperationTypeID = "
            + "OperationTypeRef WHERE OperationRef=@OperationId";


        /// <summary>
        /// Query for removing the requests.
        /// </summary>
        public const string RemoveOperationsSqlQuery =
            "DELETE FROM dbo.Operations WHERE OperationStartTime <= @DateThreshold";

        /// <summary>
        /// Query for removing initiators that are not referenced in operations.
        /// </summary>
        public const string RemoveOrphanedInitiators =
            "DELETE FROM dbo.Initiators WHERE NOT EXISTS (SELECT * FROM dbo.Operations WHERE InitiatorRef = InitiatorID)";

        /// <summary>
        /// Query for removing target objects that are not referenced in operations.
        /// </summary>
        public const string RemoveOrphanedTargetObjects =
            "DELETE FROM dbo.TargetObjects WHERE NOT EXISTS (SELECT * FROM dbo.Operations WHERE TargetObjectRef = TargetObjectID)";
        #endregion

        /// <summary>
        /// Maps service host names to Services row ids. InsertRecord fills it lazily and is the
        /// only member that reads it.
        /// </summary>
        private readonly String2GuidCacheContainer adaxesServiceCache =
            new String2GuidCacheContainer();
    }
}
