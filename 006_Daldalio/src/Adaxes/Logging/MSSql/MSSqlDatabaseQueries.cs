/*
 * Runs the SQL Server queries that locate log databases and find their merge replication partners.
 * Every query runs through an executor that the inherited factory creates for a given server and
 * database, using the inherited credential. GetDatabase and GetServerDatabases read sys.databases
 * while connected to msdb. GetDatabaseReplicationGroup chains three lookups: the database's own
 * publication id, then the publication row that names the publisher, then the active SQL Server
 * subscriptions read from the publisher's database.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using Daldalio.Adaxes.Resources;
using MSSqlException = Microsoft.Data.SqlClient.SqlException;
using System;

namespace Daldalio.Adaxes.Logging.MSSql
{
	internal class MSSqlDatabaseQueries : ExternalDatabaseQueries
	{
		#region Query executor construction

		/// <summary>
		/// Uses the default SQL Server executor factory; the second constructor accepts any other
		/// factory.
		/// </summary>
		public MSSqlDatabaseQueries(NetworkCredential credential)
			: this(credential, new MSSqlServerQueryExecutorFactory())
		{ }

		public MSSqlDatabaseQueries(NetworkCredential credential, IExternalDBSqlQueryExecutorFactory queryExecutorFactory)
			: base(credential, queryExecutorFactory)
		{ }

		#endregion

		#region Db by name or connection parameters

		/// <summary>
		/// Returns the database only if it is found or can be reached. If the msdb query fails,
		/// existence is checked by connecting to the named database, and a new instance is returned
		/// with no lookup.
		/// </summary>
		public override ExternalDatabase GetDatabase(string serverName, string databaseName)
		{
			SqlQueryParameter[] queryParameters = new SqlQueryParameter[]
			{
				new SqlQueryParameter("DatabaseName", databaseName)
			};
			MSSqlDatabaseDataRecordConverter converter = new MSSqlDatabaseDataRecordConverter(serverName);

			// try to connect to server database
			ISqlQueryExecutor queryExecutor = QueryExecutorFactory.CreateExecutor(serverName, MsdbDatabaseName, Credential);
			IList<MSSqlDatabase> matchingDatabases;
			try
			{
				matchingDatabases = queryExecutor.ExecuteSelectQuery(
					"SELECT name as db_name FROM sys.databases WHERE name = @DatabaseName",
					queryParameters,
					converter);
			}
			catch (ExternalDatabaseException)
			{
				// Across different versions of MSSQL Server, we use different ways of getting the list of databases.
				// Some versions of Server do not support msdb, and thus considering we are connected to msdb successfully, 
				// the problem must be in us getting the database information.
				// Such situation takes place with Express version of the server too.
				// On this scenario, we are only checking the presence of database by connecting to the database, 
				// and let further tasks fail if something goes wrong
				QueryExecutorFactory.CreateExecutor(serverName, databaseName, Credential).EnsureCanConnect();
				return new MSSqlDatabase(serverName, databaseName);

			}

			// An empty result means the server answered but has no database with that name. This
			// raises DatabaseNotFoundException rather than returning null.
			if (matchingDatabases.Count == 0)
			{
				throw new DatabaseNotFoundException(
					string.Format(
					CultureInfo.CurrentCulture,
					LoggingStrings.ErrorDatabaseNotExistTemplate,
					databaseName,
					serverName));
			}

			// The query filters on the exact name, so the first row is the match. Its server comes
			// from the argument and its name from the db_name column.
			return matchingDatabases[0];
		}

		/// <summary>
		/// Lists the user databases; the system databases named in the query are excluded. Unlike
		/// GetDatabase there is no fallback: any executor failure is rewrapped with the server name
		/// in the message.
		/// </summary>
		public override IList<ExternalDatabase> GetServerDatabases(string serverName)
		{
			MSSqlDatabaseDataRecordConverter converter = new MSSqlDatabaseDataRecordConverter(serverName);

			// try to connect to server msdb database
			ISqlQueryExecutor queryExecutor = QueryExecutorFactory.CreateExecutor(serverName, MsdbDatabaseName, Credential);
			try
			{
				IList<MSSqlDatabase> matchingDatabases = queryExecutor.ExecuteSelectQuery(
					"SELECT name as db_name FROM sys.databases WHERE name NOT IN ('master', 'tempdb', 'model', 'msdb', 'distribution')",
					null /*queryParameters*/,
					converter);
				List<ExternalDatabase> databases = new List<ExternalDatabase>(matchingDatabases.Count);
				foreach (MSSqlDatabase database in matchingDatabases)
				{
					databases.Add(database);
				}
				return databases;
			}
			catch (ExternalDatabaseException e)
			{
				throw new ExternalDatabaseException(
					string.Format(CultureInfo.CurrentCulture, LoggingStrings.ErrorFetchDatabasesTemplate, serverName, e.Message),
					e);
			}
		}

		#endregion

		#region Replication-related Queries

		/// <summary>
		/// Returns null when the database has no merge publication or when its publication row is
		/// missing. Otherwise the group is rooted at the publisher, with each active subscriber as
		/// a partner. The cast requires the argument to be an MSSqlDatabase.
		/// </summary>
		public override ReplicationGroup GetDatabaseReplicationGroup(ExternalDatabase database)
		{
			MSSqlDatabase msSqlDatabase = (MSSqlDatabase)database;

			// fetch database publication id
			Guid? publicationId = GetDatabasePublicationId(msSqlDatabase);
			if (!publicationId.HasValue)
			{
				return null;
			}

			// replication is present
			PublicationRow publicationRow = GetPublicationRow(publicationId.Value, msSqlDatabase);
			if (publicationRow == null)
			{
				return null;
			}

			// query subscriptions to this publication
			IList<SubscriptionRow> subscriptions;
			// Only failures while reading subscriptions are rewrapped with the database in the
			// message. Errors from the two earlier lookups propagate as thrown.
			try
			{
				subscriptions = GetSubscriptions(publicationRow);
			}
			catch (ExternalDatabaseException e)
			{
				throw new ExternalDatabaseException(
					string.Format(CultureInfo.CurrentCulture, LoggingStrings.ErrorReadReplicationInfoTemplate,
					database, e.Message),
					e);
			}

			// construct MSSql replication-related objects
			MSSqlReplicationGroup replicationGroup = new MSSqlReplicationGroup(
				new MSSqlDatabase(publicationRow.Publisher, publicationRow.PublisherDB));

			// The publisher comes from the publication row, not from the database passed in. Each
			// subscriber server and database pair is added as a partner.
			foreach (SubscriptionRow subscription in subscriptions)
			{
				replicationGroup.ReplicationPartners.Add(
					new MSSqlDatabase(subscription.SubscriberServer, subscription.DBName));
			}

			return replicationGroup;
		}

		/// <summary>
		/// Reads the subscription table inside the database itself. It matches the database's own
		/// server and name, active status and SQL Server data source. No row means no replication
		/// and returns null. Two or more distinct publication ids raise
		/// AmbiguousReplicationGroupException, which leaves this method through the rethrow below.
		/// </summary>
		private Guid? GetDatabasePublicationId(MSSqlDatabase database)
		{
			ISqlQueryExecutor queryExecutor = QueryExecutorFactory.CreateExecutor(database.ServerName, database.DatabaseName, Credential);

			SqlQueryParameter[] queryParameters = new SqlQueryParameter[]
			{
				new SqlQueryParameter("Server", database.ServerName),
				new SqlQueryParameter("DatabaseName", database.DatabaseName),
				new SqlQueryParameter("Status", SubscriptionStausActive),
				new SqlQueryParameter("DatasourceType", DatasourceTypeMSSqlServer)
			};

			SingleColumnDataRecordConverter<Guid> converter = new SingleColumnDataRecordConverter<Guid>(0);
			try
			{
				IList<Guid> result = queryExecutor.ExecuteSelectQuery(
					@"SELECT DISTINCT pubid FROM dbo.sysmergesubscriptions WHERE subscriber_server = @Server AND " +
					@"db_name = @DatabaseName AND status = @Status AND datasource_type = @DatasourceType",
					queryParameters,
					converter);
				if (result.Count == 0)
				{
					return null;
				}

				if (result.Count > 1)
				{
					throw new AmbiguousReplicationGroupException(database);
				}

				return result[0];
			}
			catch (ExternalDatabaseException e)
			{
				// not all versions of SQL Server have all system tables implemented, e.g. SQL Server
				// Express 2005 has no "sysmergesubscriptions" table
				MSSqlException sqlException = e.InnerException as MSSqlException;
				// SQL error 208 means the table does not exist, and this is treated as having no
				// publication. Every other failure is rethrown unchanged.
				if (sqlException is not null && sqlException.Number == 208 /* invalid object name */)
				{
					return null;
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Looks up the publication in the same database to get the publisher server and publisher
		/// database. Returns null when no row matches the id.
		/// </summary>
		private PublicationRow GetPublicationRow(Guid publicationId, MSSqlDatabase database)
		{
			ISqlQueryExecutor queryExecutor = QueryExecutorFactory.CreateExecutor(database.ServerName, database.DatabaseName, Credential);

			SqlQueryParameter[] queryParameters = new SqlQueryParameter[]
			{
				new SqlQueryParameter("PubId", publicationId)
			};
			PublicationRowConverter converter = new PublicationRowConverter();
			IList<PublicationRow> result = queryExecutor.ExecuteSelectQuery(
				"SELECT publisher, publisher_db, pubid FROM dbo.sysmergepublications WHERE pubid=@PubId",
				queryParameters,
				converter);
			if (result.Count == 0)
			{
				return null;
			}

			return result[0];
		}

		/// <summary>
		/// Connects to the publisher's database, not the one originally queried. It returns every
		/// active SQL Server subscription to the publication.
		/// </summary>
		private IList<SubscriptionRow> GetSubscriptions(PublicationRow publicationRow)
		{
			ISqlQueryExecutor queryExecutor = QueryExecutorFactory.CreateExecutor(publicationRow.Publisher, publicationRow.PublisherDB, Credential);

			SqlQueryParameter[] queryParameters = new SqlQueryParameter[]
			{
				new SqlQueryParameter("PubId", publicationRow.PubId),
				new SqlQueryParameter("Status", SubscriptionStausActive),
				new SqlQueryParameter("DatasourceType", DatasourceTypeMSSqlServer)
			};
			SubscriptionRowConverter converter = new SubscriptionRowConverter();
			return queryExecutor.ExecuteSelectQuery(
				@"SELECT subscriber_server, db_name, pubid FROM dbo.sysmergesubscriptions WHERE " +
					@"pubid=@PubId AND status = @Status AND datasource_type = @DatasourceType",
				queryParameters,
				converter);
		}

		#endregion

		#region Constant values

		private const string MsdbDatabaseName = "msdb";

		/// <summary>
		/// Selects subscriptions whose status column is 1. Both subscription queries use this
		/// value, together with the data source filter below.
		/// </summary>
		private const int SubscriptionStausActive = 1;

		/// <summary>
		/// We are interested only in subscribers that are SQL Server
		/// </summary>
		private const int DatasourceTypeMSSqlServer = 0;

		#endregion
	}
}
