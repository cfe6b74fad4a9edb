/*
 * Runs parameterized SQL: selects mapped row by row through a converter, scalar reads, non-queries
 * with optional retry count, and transactions.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Logging;

public interface ISqlQueryExecutor
{
	ITransactionSqlQueryExecutor BeginTransaction();
	IList<T> ExecuteSelectQuery<T>(string query, IList<SqlQueryParameter> parameters, IDataRecordConverter<T> converter);
	int ExecuteNonQuery(string query, IList<SqlQueryParameter> parameters, int? maxRetries = null);
	T ExecuteScalarQuery<T>(string query, IList<SqlQueryParameter> parameters);
}
