/*
 * Per-database-type provider for external log databases: lists installed servers, hands out access
 * providers, and loads, saves and checks database settings stored on a directory object. It also
 * exposes its credential and a queries object.
 */
using System.Net;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Reports;

namespace Daldalio.Adaxes.Logging;

internal interface IExternalDBProvider
{
	ADM_LOGDATABASETYPE_ENUM DatabaseType { get; }
	IExternalDatabaseQueries DatabaseQueries { get; }

	NetworkCredential Credential { get; }

	string[] GetInstalledServers();
	IExternalDBAccessProvider GetDBAccessProvider(ExternalDatabase database);

	IAdmServiceLogDatabaseServerCommunicationInfo[] GetCommunicationInfo(object[] databaseInfoItems);

	void UpdateReplicationGroupInfo(IAdmObject admObject);

	void EnsureDatabaseStructureCreated(IAdmObject admObject);

	ExternalDatabase LoadDatabaseInfo(IAdmObject admObject);

	/// <summary>
	/// Takes the last known databases alongside the object and returns a quality-sorted collection
	/// of the same type.
	/// </summary>
	ExternalDatabaseQualitySortedCollection LoadAllDatabases(IAdmObject admObject,
		ExternalDatabaseQualitySortedCollection lastKnowDatabases);

	void SaveDatabaseInfo(IAdmObject admObject, object admDatabaseInfo);

	void EnsureCanConnect(string serverName);
}
