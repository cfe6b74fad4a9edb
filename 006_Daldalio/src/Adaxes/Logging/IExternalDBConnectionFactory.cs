/*
 * Creates database connections for one external database as a named user.
 */
using System.Data;
using System.DirectoryServices;

namespace Daldalio.Adaxes.Logging;

internal interface IExternalDBConnectionFactory
{
	string UserName { get; }

	ExternalDatabase Database { get; }

	IDbConnection CreateConnection();
}
