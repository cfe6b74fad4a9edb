using System.Data;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// Runs every command on one connection inside a transaction opened at construction; the caller
	/// must commit or roll back before disposing.
	/// </summary>
	internal sealed class TransactionSqlQueryExecutor : SingleConnectionSqlQueryExecutor, ITransactionSqlQueryExecutor
	{
		public TransactionSqlQueryExecutor(IDbConnection connection, bool isConnectionOwner)
			: base(connection, isConnectionOwner)
		{
			currentTransaction = connection.BeginTransaction();
		}

		public void CommitCurrentTransaction()
		{
			currentTransaction.Commit();
		}

		public void RollbackCurrentTransaction()
		{
			currentTransaction.Rollback();
		}

		public override void Dispose()
		{
			base.Dispose();

			// Disposing a transaction object does not roll it back. All transactions must be either 
			// committed or rolled back before they are disposed. This is why we explicitly call Dispose() 
			// instead of using the C# "using" operator.
			currentTransaction.Dispose();
		}
		
		/// <summary>
		/// Every command joins the open transaction; a command on the connection without it would
		/// fail while the transaction is open.
		/// </summary>
		protected override IDbCommand CreateCommand()
		{
			IDbCommand command = base.CreateCommand();
			command.Transaction = currentTransaction;
			return command;
		}

		private readonly IDbTransaction currentTransaction;
	}
}
