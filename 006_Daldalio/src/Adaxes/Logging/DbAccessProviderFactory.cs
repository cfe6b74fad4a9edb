using System;
using System.Net;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Logging.MSSql;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Logging;

/// <summary>
/// Process-wide singleton that hands out the shared local SQLite provider or builds an SQL Server
/// provider on demand.
/// </summary>
internal class DbAccessProviderFactory : IDBAccessProviderFactory
{
	private readonly object localDbProviderSyncRoot = new();

	private static readonly DbAccessProviderFactory instance = new DbAccessProviderFactory();

	private ILocalDBAccessProvider localDbProvider;

	public static DbAccessProviderFactory Instance => instance;

	internal ILocalDBAccessProvider LocalDbProvider
	{
		get
		{
			// Double-checked lazy creation; the barrier makes sure the provider is fully built
			// before other threads can see the field set.
			if (localDbProvider == null)
			{
				lock (localDbProviderSyncRoot)
				{
					if (localDbProvider == null)
					{
						ILocalDBAccessProvider value = new SQLiteAccessProvider();
						Thread.MemoryBarrier();
						localDbProvider = value;
					}
				}
			}
			return localDbProvider;
		}
	}

	/// <summary>
	/// Gets the service log database's data provider.
	/// </summary>
	/// <param name="databaseType">Type of the database server.</param>
	/// <param name="databaseInfo">Database information, only for MS SQL.</param>
	/// <param name="credential">Credentail for database connection.</param>
	/// <returns>Configured database data provider.</returns>
	/// <exception cref="ArgumentOutOfRangeException">Unknown database type.</exception>
	/// <exception cref="ArgumentNullException"><paramref name="databaseInfo"/> is a null.</exception>
	public IDBAccessProvider GetProvider(ADM_LOGDATABASETYPE_ENUM databaseType, object databaseInfo, NetworkCredential credential)
	{
		// SQLite always returns the same shared instance, while SQL Server gets a new provider on
		// each call.
		return databaseType switch
		{
			ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL => LocalDbProvider, 
			ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_MSSQL => CreateMSSqlServerAccessProvider(databaseInfo, credential), 
			_ => throw new ArgumentOutOfRangeException("databaseType"), 
		};
	}

	/// <summary>
	/// Gets the configured database provider on current machine.
	/// </summary>
	/// <returns>Database provider on the current machine.</returns>
	public IDBAccessProvider GetCurrentProvider()
	{
		IAdmServiceLog serviceLog = (IAdmServiceLog)AdmObjectBinder.BindToObject(BackendInfo.GetContainerPath("ServiceLog"));
		ADM_LOGDATABASETYPE_ENUM databaseType = serviceLog.DatabaseType;
		if (databaseType == ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL)
		{
			return LocalDbProvider;
		}
		// For external databases, every known database is loaded and sorted by site, and the first
		// writable one is used; this may throw if none can be written.
		return ExternalDBProviderFactory.Instance.CreateProvider(databaseType, ExternalDbCredentialManager.Instance.GetCredential()).LoadAllDatabases((IAdmObject)serviceLog, null).GetNearestAvailableDatabaseProvider();
	}

	private static MSSqlServerAccessProvider CreateMSSqlServerAccessProvider(object databaseInfo, NetworkCredential credential)
	{
		if (databaseInfo == null)
		{
			throw new ArgumentNullException("databaseInfo");
		}
		// databaseInfo must be an MSSqlDatabase; any other type throws InvalidCastException.
		MSSqlDatabase db = (MSSqlDatabase)databaseInfo;
		MSSqlServerConnectionFactory factory = new MSSqlServerConnectionFactory(db.ServerName, db.DatabaseName, credential);
		return new MSSqlServerAccessProvider(new ExternalDBSqlQueryExecutor(factory));
	}
}
