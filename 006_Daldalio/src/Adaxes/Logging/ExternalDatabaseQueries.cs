/*
 * Base for the per-server-type queries that find external log databases, list a server's databases
 * and resolve a database's replication group. It only stores the credential and the query executor
 * factory for subclasses to use, and does no null checks.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Logging;

internal abstract class ExternalDatabaseQueries : IExternalDatabaseQueries
{
	private readonly System.Net.NetworkCredential credential;

	private readonly IExternalDBSqlQueryExecutorFactory queryExecutorFactory;

	protected System.Net.NetworkCredential Credential => credential;

	protected IExternalDBSqlQueryExecutorFactory QueryExecutorFactory => queryExecutorFactory;

	protected ExternalDatabaseQueries(System.Net.NetworkCredential credential, IExternalDBSqlQueryExecutorFactory queryExecutorFactory)
	{
		this.credential = credential;
		this.queryExecutorFactory = queryExecutorFactory;
	}

	public abstract ExternalDatabase GetDatabase(string serverName, string databaseName);

	public abstract IList<ExternalDatabase> GetServerDatabases(string serverName);

	public abstract ReplicationGroup GetDatabaseReplicationGroup(ExternalDatabase database);
}
