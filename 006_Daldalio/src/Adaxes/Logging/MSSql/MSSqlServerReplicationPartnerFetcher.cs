/*
 * Lists the other members of a SQL Server log database's replication group as directory
 * database-info objects. It looks up the database and its group through the queries object, then
 * converts every partner except the queried database itself. The class derives from
 * MarshalByRefObjectBase and exposes one shared instance.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Utils.Security;
using Daldalio.Remoting;

namespace Daldalio.Adaxes.Logging.MSSql;

internal class MSSqlServerReplicationPartnerFetcher : MarshalByRefObjectBase, IMSSqlServerReplicationPartnerFetcher
{
    /// <summary>
    /// Built at type initialization, so the shared instance uses the credential the manager
    /// returned at that moment.
    /// </summary>
    private static readonly MSSqlServerReplicationPartnerFetcher instance = new MSSqlServerReplicationPartnerFetcher();

    private readonly IExternalDatabaseQueries databaseQueries;

    public MSSqlServerReplicationPartnerFetcher()
        : this(new MSSqlDatabaseQueries(ExternalDbCredentialManager.Instance.GetCredential()))
    {
    }

    public MSSqlServerReplicationPartnerFetcher(IExternalDatabaseQueries databaseQueries)
    {
        this.databaseQueries = databaseQueries;
    }

    public IAdmServiceLogMSSqlServerDatabaseInfo[] FetchReplicationPartners(
        IAdmServiceLogMSSqlServerDatabaseInfo dbInfo)
    {
        if (dbInfo == null)
            throw new ArgumentNullException("dbInfo");

        ExternalDatabase database = databaseQueries.GetDatabase(dbInfo.Server, dbInfo.DatabaseName);
        ReplicationGroup? replicationGroup = databaseQueries.GetDatabaseReplicationGroup(database);

        if (replicationGroup == null)
        {
            // A database outside any group yields an empty array rather than null.
            return Array.Empty<IAdmServiceLogMSSqlServerDatabaseInfo>();
        }

        ExternalDatabase[] databases = replicationGroup.GetReplicationPartners();

        List<IAdmServiceLogMSSqlServerDatabaseInfo> admDatabases
            = new List<IAdmServiceLogMSSqlServerDatabaseInfo>(databases.Length);

        foreach (ExternalDatabase db in databases)
        {
            // The queried database is skipped by Equals, so a group of three databases returns
            // two.
            if (database.Equals(db))
            {
                continue;
            }
            // The cast requires ToAdmObject to return an MSSQL database-info object, and throws
            // InvalidCastException otherwise.
            admDatabases.Add((IAdmServiceLogMSSqlServerDatabaseInfo)db.ToAdmObject());
        }

        return admDatabases.ToArray();
    }

    public static MSSqlServerReplicationPartnerFetcher Instance => instance;
}
