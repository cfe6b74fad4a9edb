/*
 * Creates a SQL executor for a server, database name and network credential.
 */
using System.DirectoryServices;
using System.Net;

namespace Daldalio.Adaxes.Logging;

internal interface IExternalDBSqlQueryExecutorFactory
{
	IExternalDBSqlQueryExecutor CreateExecutor(string serverName, string databaseName, NetworkCredential credential);
}
