/*
 * Abstract base whose subclasses create an SQL query executor for a given server, database and
 * network credential.
 */
namespace Daldalio.Adaxes.Logging
{
    internal abstract class ExternalDbSqlQueryExecutorFactory: IExternalDBSqlQueryExecutorFactory
    {
        public abstract IExternalDBSqlQueryExecutor CreateExecutor(string serverName, string databaseName, System.Net.NetworkCredential credential);
    }
}
