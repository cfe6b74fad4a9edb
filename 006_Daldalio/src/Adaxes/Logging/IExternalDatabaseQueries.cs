/*
 * Looks up external databases by server and name, lists a server's databases, and finds a
 * database's replication group.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Logging;

internal interface IExternalDatabaseQueries
{
	ExternalDatabase GetDatabase(string serverName, string databaseName);
	IList<ExternalDatabase> GetServerDatabases(string serverName);
	ReplicationGroup GetDatabaseReplicationGroup(ExternalDatabase database);
}
