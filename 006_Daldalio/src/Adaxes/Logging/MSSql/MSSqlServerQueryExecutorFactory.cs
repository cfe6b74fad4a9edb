/*
 * Creates a query executor over a new SQL Server connection factory for the given server, database
 * and credential; a null credential selects integrated authentication.
 */
using System.Net;
using Microsoft.Data.SqlClient;

namespace Daldalio.Adaxes.Logging.MSSql;

internal class MSSqlServerQueryExecutorFactory : ExternalDbSqlQueryExecutorFactory
{
    public override IExternalDBSqlQueryExecutor CreateExecutor(string? serverName, string? databaseName,
                                                               NetworkCredential? credential)
    {
        return new ExternalDBSqlQueryExecutor(new MSSqlServerConnectionFactory(serverName, databaseName, credential));
    }
}
