/*
 * Opens no connection itself: it builds an unopened SQL Server connection for one fixed server and
 * database. It uses Windows integrated authentication when no credential is given and a SQL login
 * otherwise. UserName reports the same choice: the current process user, or the credential's user
 * name. Database builds a new MSSqlDatabase on every read. The static trustServerCertificate flag
 * is read on each CreateConnection call, so changing it affects later connections made by every
 * instance.
 */
using System.Data;
using System.Net;
using Microsoft.Data.SqlClient;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Logging.MSSql;

internal class MSSqlServerConnectionFactory : ExternalDBConnectionFactory
{
    private readonly string serverName;
    private readonly string databaseName;
    /// <summary>
    /// Null means the current Windows identity is used, both for authentication and for UserName.
    /// </summary>
    private readonly NetworkCredential? credential;

    /// <summary>
    /// Shared by all instances and read at connection-build time, not at construction.
    /// </summary>
    internal static bool trustServerCertificate = false;

    public MSSqlServerConnectionFactory(string serverName, string databaseName, NetworkCredential? credential)
    {
        this.serverName = serverName;
        this.databaseName = databaseName;
        this.credential = credential;
    }

    public override string UserName
    {
        get
        {
            return
                credential == null
                    ? AdaxesEnvironment.CurrentUsername
                    : credential.UserName;
        }
    }

    public override ExternalDatabase Database
    {
        get
        {
            return new MSSqlDatabase(serverName, databaseName);
        }
    }
    
    public override IDbConnection CreateConnection()
    {
        var connectionStringBuilder = new SqlConnectionStringBuilder();
        connectionStringBuilder.DataSource = serverName;
        connectionStringBuilder.InitialCatalog = databaseName;
        connectionStringBuilder.TrustServerCertificate = trustServerCertificate;

        if (credential == null)
        {
            //indicates that the currently logged in user has to be used for SQL authentication
            connectionStringBuilder.IntegratedSecurity = true;
        }
        else
        {
            connectionStringBuilder.UserID = credential.UserName;
            connectionStringBuilder.Password = credential.Password;
        }

        // SqlConnection does not open on construction, so the caller must open and dispose it.
        return new SqlConnection(connectionStringBuilder.ToString());
    }
}
