/*
 * Provides the SQL Server flavour of the external log database provider. It lists visible SQL
 * Server instances, tests which stored databases answer, and keeps the chosen database and its
 * optional replication group on a directory object. They are stored as XML-serialized bytes in
 * three attributes: type, database info and additional info. SaveDatabaseInfo writes all three and
 * LoadDatabaseWithReplicationGroup reads them back, rejecting objects whose stored type is not
 * MSSQL or that lack database info. When a replication group exists, schema work goes to its
 * publisher, while lookups sort every replication partner through a quality-sorted collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net;
using Microsoft.Data.Sql;

using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Resources;
using LoggingStrings = Daldalio.Adaxes.Resources.LoggingStrings;
using Strings = Daldalio.Adaxes.Adsi.Resources.Strings;

namespace Daldalio.Adaxes.Logging.MSSql;

internal class MSSqlServerProvider : ExternalDBProvider
{
    /// <summary>
    /// Builds the queries object with the same credential and uses the shared access-provider
    /// factory; the second overload lets both be supplied.
    /// </summary>
    public MSSqlServerProvider(NetworkCredential? credential)
        : this(credential,
               new MSSqlDatabaseQueries(credential),
               DbAccessProviderFactory.Instance)
    {
    }

    public MSSqlServerProvider(NetworkCredential? credential,
                               IExternalDatabaseQueries databaseQueries,
                               IDBAccessProviderFactory dbAccessProviderFactory)
        : base(credential, databaseQueries, dbAccessProviderFactory)
    {
    }
    
    public override ADM_LOGDATABASETYPE_ENUM DatabaseType
    {
        get { return ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_MSSQL; }
    }

    public override string[] GetInstalledServers()
    {
        // Each returned row carries ServerName and InstanceName columns, either of which may be
        // DBNull.
        DataTable dataTable = SqlDataSourceEnumerator.Instance.GetDataSources();
        List<string> servers = new List<string>(dataTable.Rows.Count);

        foreach (DataRow dataRow in dataTable.Rows)
        {
            object instanceName = dataRow["InstanceName"];
            object serverNameObject = dataRow["ServerName"];

            // Rows without a server name are dropped. A default instance yields just the server,
            // while a named one is joined with a backslash, so ServerName "SQL1" with InstanceName
            // "LOGS" gives "SQL1\LOGS".
            if (DBNull.Value != serverNameObject)
            {
                string serverName = (string)serverNameObject;
                if (DBNull.Value == instanceName)
                {
                    servers.Add(serverName);
                }
                else
                {
                    servers.Add(serverName + @"\" + (string)instanceName);
                }
            }
        }

        return servers.ToArray();
    }

    /// <summary>
    /// Builds an action result that contains information about the communication with the external database server.
    /// </summary>
    public override IAdmServiceLogDatabaseServerCommunicationInfo[] GetCommunicationInfo(object[] databaseInfoItems)
    {
        List<ExternalDatabase> dbList = new List<ExternalDatabase>(databaseInfoItems.Length);

        foreach (object databaseInfoItem in databaseInfoItems)
        {
            // Throws DirectoryComException with E_ADS_BAD_PARAMETER for an item of the wrong type,
            // before any database is tested.
            IAdmServiceLogMSSqlServerDatabaseInfo dbInfo = ConvertToSqlServerDBInfo(databaseInfoItem);
            MSSqlDatabase mssqlDatabase = new MSSqlDatabase(dbInfo.Server, dbInfo.DatabaseName);
            dbList.Add(mssqlDatabase);
        }

        // Sorting by quality means the most promising databases are tested first.
        ExternalDatabaseQualitySortedCollection sortedList = new ExternalDatabaseQualitySortedCollection(dbList.ToArray(), this);

        List<IAdmServiceLogDatabaseServerCommunicationInfo> admObjects
            = new List<IAdmServiceLogDatabaseServerCommunicationInfo>(sortedList.Count);

        // Tests run in sorted order and stop at the first success. With three databases where the
        // second answers, the result holds the first failure and the success, two entries. If none
        // answers, every failure is returned; an empty input gives an empty array.
        foreach (ExternalDatabase database in sortedList)
        {
            var action = GetDBAccessProvider(database).TestCommunication();
            admObjects.Add(action);
            if (action.Status == ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS)
            {
                break;
            }
        }

        return admObjects.ToArray();
    }

    public override void UpdateReplicationGroupInfo(IAdmObject admObject)
    {
        if (admObject == null)
            throw new ArgumentNullException("admObject");
        
        DatabaseWithReplicationGroup db = LoadDatabaseWithReplicationGroup(admObject);

        // The current group is queried live from the server and compared with the stored one.
        MSSqlReplicationGroup? newGroup
            = (MSSqlReplicationGroup?)DatabaseQueries.GetDatabaseReplicationGroup(db.Database);

        // The static object.Equals handles null on either side. The attribute is rewritten only on
        // change, and a database that left its group gets the null serialization.
        if (!Equals(db.ReplicationGroup, newGroup))
        {
            admObject.Put("adm-ServiceLogDBAdditionalInfo", SerializeAdditionalData(newGroup));
            // Commits only the additional-info attribute.
            admObject.SetInfoEx(new object[] { "adm-ServiceLogDBAdditionalInfo" });
        }
    }

    public override void EnsureDatabaseStructureCreated(IAdmObject admObject)
    {
        if (admObject == null)
            throw new ArgumentNullException("admObject");

        DatabaseWithReplicationGroup database = LoadDatabaseWithReplicationGroup(admObject);

        // Creation runs first against the nearest reachable partner, with true. Only when that
        // reports a schema change is the publisher also processed, with false; with no group the
        // publisher is the stored database itself.
        bool schemaUpdated =
            database.GetSortedDatabases(null, this)
                    .GetNearestAvailableDatabaseProvider()
                    .EnsureDatabaseStructureCreated(true);

        if (schemaUpdated)
            GetDBAccessProvider(database.GetPublisher())
                .EnsureDatabaseStructureCreated(false);
    }

    public override ExternalDatabase? LoadDatabaseInfo(IAdmObject admObject)
    {
        if (admObject == null)
            throw new ArgumentNullException("admObject");

        // Unlike LoadAllDatabases, no type check is made and the replication group is not read.
        return DeserializeDatabaseInfo((byte[]?)admObject.Get("adm-ServiceLogDBInfo"));
    }

    public override ExternalDatabaseQualitySortedCollection LoadAllDatabases(IAdmObject admObject,
                                                                ExternalDatabaseQualitySortedCollection? lastKnowDatabases)
    {
        // When the stored partner set is equivalent to lastKnowDatabases, that same collection is
        // returned, so its existing order is kept.
        return LoadDatabaseWithReplicationGroup(admObject)
            .GetSortedDatabases(lastKnowDatabases, this);
    }

    public override void SaveDatabaseInfo(IAdmObject admObject, object? admDatabaseInfo)
    {
        if (admObject == null)
            throw new ArgumentNullException("admObject");

        if (admDatabaseInfo == null)
            throw new ArgumentNullException("admDatabaseInfo");

        IAdmServiceLogMSSqlServerDatabaseInfo dbInfo = ConvertToSqlServerDBInfo(admDatabaseInfo);

        // Database and group are resolved from the server before anything is written, so a failure
        // here leaves the directory attributes unchanged.
        MSSqlDatabase database =
            (MSSqlDatabase)DatabaseQueries.GetDatabase(dbInfo.Server, dbInfo.DatabaseName);

        MSSqlReplicationGroup? replicationGroup =
            (MSSqlReplicationGroup?)DatabaseQueries.GetDatabaseReplicationGroup(database);

        DatabaseWithReplicationGroup databaseWithRepGroup =
            new DatabaseWithReplicationGroup(database, replicationGroup);

        // The publisher's structure is prepared before the attributes are stored, so a failing
        // publisher also prevents the save.
        GetDBAccessProvider(databaseWithRepGroup.GetPublisher())
            .EnsureDatabaseStructureCreated(false);

        // Stored as an int; LoadDatabaseWithReplicationGroup compares against the same value.
        admObject.Put("adm-ServiceLogDBType", (int)ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_MSSQL);

        byte[] dbInfoBytes = SerializeDatabaseInfo(database);
        admObject.Put("adm-ServiceLogDBInfo", dbInfoBytes);

        byte[]? repGroupInfoBytes = SerializeAdditionalData(replicationGroup);
        // Null when the database belongs to no replication group.
        admObject.Put("adm-ServiceLogDBAdditionalInfo", repGroupInfoBytes);

        // All three attributes are committed together in one SetInfoEx call.
        admObject.SetInfoEx(new object[]
        {
            "adm-ServiceLogDBType",
            "adm-ServiceLogDBInfo",
            "adm-ServiceLogDBAdditionalInfo"
        });
    }

    public override void EnsureCanConnect(string serverName)
    {
        // Connects to the master database, which every SQL Server instance has, so the check works
        // before any log database exists.
        var dbProvider = GetDBAccessProvider(new MSSqlDatabase(serverName, "master"));
        dbProvider.EnsureCanConnect();
    }

    private static IAdmServiceLogMSSqlServerDatabaseInfo ConvertToSqlServerDBInfo(object databaseInfo)
    {
        // The as-cast yields null both for null input and for an object of another type, and both
        // cases throw below.
        IAdmServiceLogMSSqlServerDatabaseInfo? dbInfo = databaseInfo as IAdmServiceLogMSSqlServerDatabaseInfo;
        if (dbInfo == null)
        {
            throw new DirectoryComException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorObjectNotImplementInterfaceTemplate,
                    typeof(IAdmServiceLogMSSqlServerDatabaseInfo).FullName),
                Interop.ComHresult.E_ADS_BAD_PARAMETER);
        }
        return dbInfo;
    }

    private static DatabaseWithReplicationGroup LoadDatabaseWithReplicationGroup(IAdmObject admObject)
    {
        // Loads the three attributes into the property cache so the reads below see current
        // values; ADSI requires the reserved second argument to be 0.
        admObject.GetInfoEx(new object[]
        {
            "adm-ServiceLogDBType",
            "adm-ServiceLogDBInfo",
            "adm-ServiceLogDBAdditionalInfo"
        }, 0);

        IADsPropertyList propertyList = (IADsPropertyList)admObject;

        // A missing type attribute reads as 0 and is checked like any other value.
        if (Adsi.Utils.AdsiHelper.GetAttributeValue<int>(propertyList, "adm-ServiceLogDBType", 0) != (int)ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_MSSQL)
        {
            throw new InvalidDatabaseTypeException(LoggingStrings.ErrorLogDBTypeInvalid);
        }

        byte[]? serializedData = Adsi.Utils.AdsiHelper.GetAttributeValue<byte[]>(propertyList, "adm-ServiceLogDBInfo", null);

        if (serializedData == null)
        {
            throw new InvalidDatabaseTypeException(LoggingStrings.ErrorNoInfoAboutLogDB);
        }

        MSSqlDatabase database = DeserializeDatabaseInfo(serializedData);

        // No additional data means a standalone database with no replication group.
        byte[]? additionalSerializedData = Adsi.Utils.AdsiHelper.GetAttributeValue<byte[]>(propertyList, "adm-ServiceLogDBAdditionalInfo", null);
        MSSqlReplicationGroup? replicationGroup;
        if (additionalSerializedData == null)
        {
            replicationGroup = null;
        }
        else
        {
            replicationGroup = DeserializeAdditionalData(additionalSerializedData);
        }

        return new DatabaseWithReplicationGroup(database, replicationGroup);
    }

    private static byte[] SerializeDatabaseInfo(MSSqlDatabase database)
    {
        return XmlSerializationHelper.SerializeObject(database);
    }

    private static MSSqlDatabase DeserializeDatabaseInfo(byte[]? serializedData)
    {
        return (MSSqlDatabase)XmlSerializationHelper.DeserializeObject(serializedData);
    }

    /// <summary>
    /// Null maps to null bytes and back in DeserializeAdditionalData, so a standalone database
    /// round-trips without a group.
    /// </summary>
    private static byte[]? SerializeAdditionalData(MSSqlReplicationGroup? replicationGroup)
    {
        if (replicationGroup == null)
        {
            return null;
        }

        return XmlSerializationHelper.SerializeObject(replicationGroup);
    }

    private static MSSqlReplicationGroup? DeserializeAdditionalData(byte[]? serializedData)
    {
        if (serializedData == null)
        {
            return null;
        }

        return (MSSqlReplicationGroup)XmlSerializationHelper.DeserializeObject(serializedData);
    }

    /// <summary>
    /// Pairs the stored database with its optional replication group, and decides where schema work
    /// goes and which databases are sorted for use.
    /// </summary>
    private class DatabaseWithReplicationGroup
    {
        private readonly MSSqlDatabase database;
        private readonly MSSqlReplicationGroup? replicationGroup;

        public DatabaseWithReplicationGroup(MSSqlDatabase database, MSSqlReplicationGroup? replicationGroup)
        {
            this.database = database;
            this.replicationGroup = replicationGroup;
        }

        public MSSqlDatabase Database
        {
            get { return database; }
        }

        public MSSqlReplicationGroup? ReplicationGroup
        {
            get { return replicationGroup; }
        }

        /// <summary>
        /// Returns the group's publisher when there is a group, otherwise the stored database.
        /// </summary>
        public MSSqlDatabase GetPublisher()
        {
            if (replicationGroup != null)
            {
                return replicationGroup.Publisher;
            }
            return database;
        }

        /// <summary>
        /// A standalone database gives a one-element array; a grouped one gives all replication
        /// partners. An equivalent previous collection is reused instead of building a new sorted
        /// one.
        /// </summary>
        public ExternalDatabaseQualitySortedCollection GetSortedDatabases(ExternalDatabaseQualitySortedCollection? lastKnowDatabases, MSSqlServerProvider provider)
        {
            ExternalDatabase[] databases;
            
            if (replicationGroup == null)
            {
                databases = new ExternalDatabase[] { database };
            }
            else
            {
                databases = replicationGroup.GetReplicationPartners();
            }

            if (lastKnowDatabases != null && lastKnowDatabases.IsEquivalent(databases))
            {
                return lastKnowDatabases;
            }

            return new ExternalDatabaseQualitySortedCollection(databases, provider);
        }
    }
}
