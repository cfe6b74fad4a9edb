using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Logging;

/// <summary>
/// COM-visible wrapper that routes service-log settings through the command pipeline. Plain
/// properties go through Get/Put, while database type changes and general-log reads run as pipeline
/// operations.
/// </summary>
[ComVisible(true)]
public class AdmServiceLogPipelined : AdmContainerPipelined, IAdmServiceLog
{
	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="AdmServiceLogPipelined"/> class.
	/// </summary>
	/// <param name="nonPipelinedObject">Non-pipelined object to wrap.</param>
	public AdmServiceLogPipelined(AdmServiceLog nonPipelinedObject)
		: base(nonPipelinedObject)
	{
	}

	#endregion

	#region IAdmServiceLog properties

	/// <summary>
	/// Indicates if the log is enabled.
	/// </summary>
	public bool Enabled
    {
		get { return (bool)Get("adm-Enabled"); }
		set { Put("adm-Enabled", value); }
    }

    /// <summary>
    /// Type of database used to store log information.
    /// </summary>
    public ADM_LOGDATABASETYPE_ENUM DatabaseType
    {
        // The type and the database info are read through helpers instead of Get, and have no
        // setter. They change only through SetDatabaseType or SetDatabaseTypeEx.
        get { return AdmServiceLogHelper.GetDatabaseType(this); }
    }

    /// <summary>
    /// Database name or information about type of the database and its specific parameters.
    /// </summary>
    public object DatabaseInfo
    {
        get
        {
            return AdmServiceLogHelper.GetDatabaseInfo(this, ((AdmServiceLog)NonPipelinedObject).ExternalDbProviderFactory);
        }
    }
	
	/// <summary>
	/// Name of the culture which is used for formatting log messages.
	/// </summary>
	public string CultureName
	{
		get { return (string)Get("adm-CultureName"); }
		set { Put("adm-CultureName", value); }
	}
	
	/// <summary>
	/// Specifies time in days to keep log records in the database log.
	/// </summary>
	public int LogHoldTime
	{
		get { return (int)Get("adm-LogHoldTime"); }
		set { Put("adm-LogHoldTime", value); }
	}

	/// <summary>
	/// Types of executed commands that should be excluded from logging.
	/// </summary>
	public object ExcludedActionTypes
	{
		// GetEx is used because these attributes are multi-valued.
		get { return GetEx("adm-ExcludedActionTypes"); }
		set { Put("adm-ExcludedActionTypes", value); }
	}

	/// <summary>
	/// Types of objects which actions should be excluded from logging.
	/// </summary>
	public object ExcludedTargetObjectTypes
	{
		get { return GetEx("adm-ExcludedTargetObjectTypes"); }
		set { Put("adm-ExcludedTargetObjectTypes", value); }
	}

	/// <summary>
	/// Gets the general log.
	/// </summary>
	public IAdmGeneralLog GeneralLog
	{
		// Each read runs a fresh pipeline operation and returns a new general-log object, so the
		// result is not cached.
		get
		{
			var operation = new ReadGeneralLogOperation(this);
			ExecuteOperation(operation, false);
			return operation.Result;
		}
	}

	/// <summary>
	/// Indicates if sending of error reports by email is enabled.
	/// </summary>
	public bool ErrorReportingEnabled
	{
        get { return AdmServiceLogHelper.GetErrorReportingEnabled(this); }
        set { AdmServiceLogHelper.SetErrorReportingEnabled(this, value); }
	}

	/// <summary>
	/// Email addresses of recipients for error reports.
	/// </summary>
	public string ErrorReportingEmails
	{
        get { return AdmServiceLogHelper.GetErrorReportingEmails(this); }
        set { AdmServiceLogHelper.SetErrorReportingEmails(this, value); }
	}

    /// <summary>
    /// Indicates if syslog output is enabled.
    /// </summary>
    public bool SyslogOutputEnabled
    {
        get { return AdmServiceLogHelper.GetSyslogOutputEnabled(this); }
        set { AdmServiceLogHelper.SetSyslogOutputEnabled(this, value); }
    }

    /// <summary>
    /// Gets or sets the Syslog server configuration.
    /// </summary>
    public object SyslogServer
    {
        get { return AdmServiceLogHelper.GetSyslogServer(this); }
        set { AdmServiceLogHelper.SetSyslogServer(this, value); }
    }
    public string DatabaseUserName
    {
        get { return ((IAdmServiceLog)NonPipelinedObject).DatabaseUserName; }
    }

    /// <summary>
    /// Gets the path to local logging database.
    /// </summary>
    public string LocalDatabasePath
    {
        get { return AdmServiceLogHelper.GetLocalDatabasePath(); }
    }
    #endregion

    #region IAdmServiceLog methods

    /// <summary>
    /// Sets type of database used to store log information.
    /// </summary>
    public void SetDatabaseType(ADM_LOGDATABASETYPE_ENUM dbTypeArg, object dbInfoArg)
    {
        // Passes an empty username and a null password, leaving the choice of credentials to the
        // operation.
        SetDatabaseTypeEx(dbTypeArg, dbInfoArg, string.Empty, null);
    }

    /// <summary>
    /// Returns available databases servers.
    /// </summary>
    /// <param name="dbTypeArg">Type of database, SQL or SQLCE.</param>
    public string[] GetDatabaseServers(ADM_LOGDATABASETYPE_ENUM dbTypeArg)
    {
        // Database discovery and probing calls bypass the pipeline and go straight to the wrapped
        // object.
        return ((IAdmServiceLog)NonPipelinedObject).GetDatabaseServers(dbTypeArg);
    }

    /// <summary>
    /// Returns available database names for specified database server.
    /// </summary>
    /// <param name="dbTypeArg">Type of database, SQL or SQLCE.</param>
    /// <param name="serverArg">Database server.</param>
    public object[] GetDatabases(ADM_LOGDATABASETYPE_ENUM dbTypeArg, string serverArg)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(serverArg, nameof(serverArg));

        return ((IAdmServiceLog)NonPipelinedObject).GetDatabases(dbTypeArg, serverArg);
    }

    /// <summary>
    /// Returns database information for specified database server and name.
    /// </summary>
    /// <param name="dbTypeArg">Type of database, SQL or SQLCE.</param>
    /// <param name="serverArg">Database server.</param>
    /// <param name="databaseNameArg">Database name.</param>
    public object GetDatabase(ADM_LOGDATABASETYPE_ENUM dbTypeArg, string serverArg, string databaseNameArg)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(serverArg, nameof(serverArg));
        ExceptionHelper.ThrowIfNullOrEmpty(databaseNameArg, nameof(databaseNameArg));
        
        return ((IAdmServiceLog)NonPipelinedObject).GetDatabase(dbTypeArg, serverArg, databaseNameArg);
    }

    /// <summary>
    /// Gets communication information (status and cause) for the primary service, 
    /// as well as for each contacted secondary service.
    /// </summary>
    public IAdmServiceLogDatabaseServerCommunicationInfo[] GetCommunicationInfo()
    {
        return ((IAdmServiceLog)NonPipelinedObject).GetCommunicationInfo();
    }

    /// <summary>
    /// Gets communication status with logging database.
    /// </summary>
    public ADM_COMUNICATIONSTATUS_ENUM GetCommunicationStatus()
    {
        return ((IAdmServiceLog)NonPipelinedObject).GetCommunicationStatus();
    }

    #endregion

    #region IExtensibilityServiceLog methods

    /// <summary>
    /// Sets type of database used to store log information.
    /// </summary>
    public void SetDatabaseTypeEx(
        ADM_LOGDATABASETYPE_ENUM dbTypeArg, object dbInfoArg, string usernameArg, string passwordArg)
    {
        // Database info may be null only when logging to a database is turned off by choosing
        // NONE.
        if (dbTypeArg != ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL && dbInfoArg == null)
        {
            throw new ArgumentNullException(nameof(dbInfoArg));
        }

        // The change runs through the pipeline so that it produces an action name and a log entry
        // like any other command.
        var operation = new SetLogDbTypeOperation(this, dbTypeArg, dbInfoArg, usernameArg, passwordArg);
        ExecuteOperation(operation, false);
    }

    /// <summary>
    /// Returns available databases on the specified database server.
    /// </summary>
    /// <param name="dbTypeArg">Type of database, SQL or SQLCE.</param>
    /// <param name="serverArg">Database server.</param>
    /// <param name="usernameArg">Database username.</param>
    /// <param name="passwordArg">Database password.</param>
    public object[] GetDatabasesEx(ADM_LOGDATABASETYPE_ENUM dbTypeArg, string serverArg, 
        string usernameArg, string passwordArg)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(serverArg, nameof(serverArg));

        return ((IAdmServiceLog)NonPipelinedObject).GetDatabasesEx(dbTypeArg, serverArg, usernameArg, passwordArg);
    }

    /// <summary>
    /// Returns database information for specified database server and name.
    /// </summary>
    /// <param name="dbTypeArg">Type of database, SQL or SQLCE.</param>
    /// <param name="serverArg">Database server.</param>
    /// <param name="databaseNameArg">Database name.</param>
    /// <param name="usernameArg">Database username.</param>
    /// <param name="passwordArg">Database password.</param>
    public object GetDatabaseEx(ADM_LOGDATABASETYPE_ENUM dbTypeArg, string serverArg,
        string databaseNameArg, string usernameArg, string passwordArg)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(serverArg, nameof(serverArg));
        ExceptionHelper.ThrowIfNullOrEmpty(databaseNameArg, nameof(databaseNameArg));

        return ((IAdmServiceLog)NonPipelinedObject).GetDatabaseEx(dbTypeArg, serverArg, databaseNameArg, usernameArg, passwordArg);
    }

    /// <summary>
    /// Verifies credentials against logging database server.
    /// </summary>
    public void ValidateCredential(
        ADM_LOGDATABASETYPE_ENUM dbTypeArg, string serverArg, string usernameArg, string passwordArg)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(serverArg, nameof(serverArg));
        ExceptionHelper.ThrowIfNullOrEmpty(usernameArg, nameof(usernameArg));

        ((IAdmServiceLog)NonPipelinedObject).ValidateCredential(dbTypeArg, serverArg, usernameArg, passwordArg);
    }
    #endregion

    #region Implementation details

    private sealed class ReadGeneralLogOperation : PipelinedObjectOperation
	{
		private IAdmGeneralLog result;

		public ReadGeneralLogOperation(AdmObjectPipelined parentObject)
			: base(parentObject)
		{
		}

		public IAdmGeneralLog Result
		{
			get { return result; }
		}

        protected override string BuildOperationNameWithoutCommand()
        {
            return ActionNameTemplates.ReadGeneralLogPresentSpecificCapitalized;
        }

		protected override CommandPipeline.ICommand CreateCommand(bool resolveValueRefs)
		{
			var action = new ReadLogAction(ParentObject.ObjectInfo.ClientContext, false)
			{
				LogType = ADM_LOG_TYPE_ENUM.ADM_LOG_TYPE_GENERALLOG
			};
			
			return action.ToCommand(
				ParentObject.NonPipelinedObject, CommandPipeline.CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
		}

		protected override void ProcessResult(CommandPipeline.ICommand command)
		{
			ExceptionHelper.ThrowIfNull(command, nameof(command));

			result = (IAdmGeneralLog)command.Result;
		}
	}

	private class SetLogDbTypeOperation : PipelinedObjectOperation
	{
		private readonly ADM_LOGDATABASETYPE_ENUM databaseType;
		private readonly object databaseInfo;
		private readonly string username;
		private readonly string password;

		public SetLogDbTypeOperation(AdmObjectPipelined parentObject, ADM_LOGDATABASETYPE_ENUM databaseType,
			object databaseInfo, string username, string password)
			: base(parentObject)
		{
			this.databaseType = databaseType;

			// With NONE, the database info and credentials are dropped even if the caller supplied
			// them, so the action never carries them.
			if (this.databaseType != ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL)
			{
				this.databaseInfo = databaseInfo;
				this.username = username;
				this.password = password;
			}
		}

		protected override string BuildOperationNameWithoutCommand()
		{
			// The operation name is built from a separate action instance that is identical to the
			// one sent, so the name always matches the executed command.
			return CreateAction().GetOperationName(ParentObject, ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE);
		}

		protected override CommandPipeline.ICommand CreateCommand(bool resolveValueRefs)
		{
			return CreateAction().ToCommand(
				ParentObject.NonPipelinedObject, CommandPipeline.CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
		}

		private SetLoggingDatabaseTypeAction CreateAction()
		{
			return new SetLoggingDatabaseTypeAction(ParentObject.ObjectInfo.ClientContext, false)
			{
				DatabaseType = databaseType,
				DatabaseInfo = databaseInfo,
				Username = username,
				Password = password
			};
		}
    }
    #endregion
}
