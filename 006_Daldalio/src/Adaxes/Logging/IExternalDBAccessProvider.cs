/*
 * Log database access for an external server: structure setup or check, connectivity, last record
 * time per service host, and record existence checks.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging;

public interface IExternalDBAccessProvider : IDBAccessProvider
{
	bool EnsureDatabaseStructureCreated(bool checkOnly);

	void EnsureCanConnect();

	DateTime GetLastRecordDateTime(string adaxesServiceHostName);

	bool DoesRecordExist(Guid recordId);

	IAdmServiceLogDatabaseServerCommunicationInfo TestCommunication();
}
