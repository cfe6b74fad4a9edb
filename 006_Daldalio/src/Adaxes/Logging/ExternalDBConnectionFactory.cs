/*
 * Abstract source of database connections that also exposes the account name and the target
 * database.
 */
using System.Data;

namespace Daldalio.Adaxes.Logging;

internal abstract class ExternalDBConnectionFactory : IExternalDBConnectionFactory
{
	public abstract string UserName { get; }

	public abstract ExternalDatabase Database { get; }

	public abstract IDbConnection CreateConnection();
}
