/*
 * Executor inside a transaction; commit or roll back, and dispose after use.
 */
using System;

namespace Daldalio.Adaxes.Logging;

public interface ITransactionSqlQueryExecutor : ISqlQueryExecutor, IDisposable
{
	void CommitCurrentTransaction();
	void RollbackCurrentTransaction();
}
