/*
 * SQL executor bound to one external database and user, with a connect check.
 */
using System.DirectoryServices;

namespace Daldalio.Adaxes.Logging;

internal interface IExternalDBSqlQueryExecutor : ISqlQueryExecutor
{
	string UserName { get; }

	ExternalDatabase Database { get; }

	void EnsureCanConnect();
}
