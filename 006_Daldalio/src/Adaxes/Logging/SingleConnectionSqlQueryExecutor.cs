/*
 * Runs select, non-query and scalar SQL queries against one connection passed in by the caller.
 * Each call creates a new command and disposes it afterwards. The actual execution is handed to
 * inherited overloads that take the command. Transactions share the same connection but never own
 * it, and Dispose closes the connection only when this executor was told it owns it.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Daldalio.Adaxes.Logging {

    /// <summary>
    /// Executes queries using a single opened connection within the application domain.
    /// </summary>
    internal class SingleConnectionSqlQueryExecutor : SqlQueryExecutor, IDisposable {

        public SingleConnectionSqlQueryExecutor(IDbConnection connection,
            Boolean isConnectionOwner) {
            this.connection = connection;
            this.isConnectionOwner = isConnectionOwner;
        }

        /// <summary>
        /// Disposes the connection only when it was handed over as owned; otherwise the caller
        /// stays responsible for it.
        /// </summary>
        public virtual void Dispose() {

            if (isConnectionOwner)
                connection.Dispose();
        }

        public override ITransactionSqlQueryExecutor BeginTransaction() {
            // Passing false keeps the transaction executor from disposing the shared connection,
            // which this executor still uses.
            return new TransactionSqlQueryExecutor(connection, isConnectionOwner: false);
        }

        public override IList<T> ExecuteSelectQuery<T>(String query,
            IList<SqlQueryParameter> parameters, IDataRecordConverter<T> converter) {

            using (IDbCommand command = CreateCommand()) {
                return ExecuteSelectQuery(query, parameters, converter, command);
            }
        }

        public override Int32 ExecuteNonQuery(String query, IList<SqlQueryParameter> parameters,
            Int32? commandExecutionTimeout = null) {

            using (IDbCommand command = CreateCommand()) {
                return ExecuteNonQuery(query, parameters, command);
            }
        }

        public override T ExecuteScalarQuery<T>(String query, IList<SqlQueryParameter> parameters) {

            using (IDbCommand command = CreateCommand()) {
                return ExecuteScalarQuery<T>(query, parameters, command);
            }
        }

        protected virtual IDbCommand CreateCommand() {
            return connection.CreateCommand();
        }

        private readonly IDbConnection connection;
        private readonly Boolean isConnectionOwner;
    }
}
