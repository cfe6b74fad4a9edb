/*
 * Declares the COM contracts for the operation log. IAdmLog reports a record count and a page
 * count, takes a page size and sort options, and returns records a page at a time by index or
 * singly by ID. IAdmLogRecord exposes one operation's times, target, initiator, state, description
 * and execution log. IAdmServiceLog sets where records are stored, local or MS SQL, along with
 * hold time, exclusions, error-report mail and syslog output, and it lists servers and databases;
 * its Ex overloads add a user name and password. An action interface and a per-host
 * communication-status record complete the set.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Logging
{
    [ComVisible(true)]
    public enum ADM_COMUNICATIONSTATUS_ENUM
    {
        ADM_COMUNICATIONSTATUS_SUCCESS = 0,
        ADM_COMUNICATIONSTATUS_ERROR = 1,
        ADM_COMUNICATIONSTATUS_PENDING = 2,
    }

    [ComVisible(true)]
    public enum ADM_LOGDATABASETYPE_ENUM
    {
        ADM_LOGDATABASETYPE_LOCAL = 0,
        ADM_LOGDATABASETYPE_MSSQL = 1,
    }

    [ComVisible(true)]
    public enum ADM_SORTDIRECTION_ENUM
    {
        ADM_SORTDIRECTION_ASCENDING = 0,
        ADM_SORTDIRECTION_DESCENDING = 1,
    }

    [ComVisible(true)]
    public enum ADM_SORTPROPERTYNAME_ENUM
    {
        ADM_SORTPROPERTYNAME_TIME = 0,
        ADM_SORTPROPERTYNAME_INITIATOR = 1,
        ADM_SORTPROPERTYNAME_COMMANDSENDER = 2,
        ADM_SORTPROPERTYNAME_RESULT = 3,
    }

    [Guid("4298DF37-DCBF-4cbe-9C1C-34081B8F4795")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmLog
    {
        int RecordCount { get; }

        int PageSize { get; set; }

        int PageCount { get; }

        IAdmSortOptions Sort { get; set; }

        /// <summary>
        /// Marking the by-value int index with [In] matches its default direction and changes
        /// nothing in marshaling.
        /// </summary>
        IAdmLogRecords GetPage([In] int index);

        IAdmLogRecord GetLogRecord(string logRecordIdArg);

        string ToXml();
    }

    [Guid("46D2CCB3-CDE3-48c9-A3BB-DE0A1FAC2865")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmLogRecord
    {
        /// <summary>
        /// Both times cross COM as OLE Automation DATE values.
        /// </summary>
        System.DateTime StartTime { get; }

        System.DateTime CompletionTime { get; }

        /// <summary>
        /// The GUID arrives as a string, not a System.Guid, so callers must parse it if they need a
        /// Guid value.
        /// </summary>
        string TargetObjectGuid { get; }

        string TargetObjectName { get; }

        string TargetObjectType { get; }

        string AdaxesServiceHostName { get; }

        IAdmInitiator Initiator { get; }

        string CommandSender { get; }

        OPERATION_STATE_ENUM State { get; }

        string OperationId { get; }

        string Description { get; }

        string DescriptionXml { get; }

        string OperationReason { get; }

        string OperationReasonLabel { get; }

        IAdmExecutionLogEntryCollection GetExecutionLog();

        /// <summary>
        /// MarshalAs Struct returns the value as a VARIANT, so the signature does not fix whether
        /// it holds an array or a scalar.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetOperationTypes();
    }

    /// <summary>
    /// This interface extends both IAdmTop and IADs, so one object answers the members of all three
    /// interfaces. CLSCompliant(false) turns off CLS compliance checks for this interface.
    /// </summary>
    [Guid("4FCB3C7C-F5B8-45e3-BDAC-6A91F0309366")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [System.CLSCompliant(false)]
    public interface IAdmServiceLog : IAdmTop, IADs
    {
        bool Enabled { get; set; }

        ADM_LOGDATABASETYPE_ENUM DatabaseType { get; }

        /// <summary>
        /// DatabaseInfo crosses as IUnknown, the same form that SetDatabaseType and GetDatabase
        /// use. The types line up, so an object returned by GetDatabase fits dbInfoArg.
        /// </summary>
        object DatabaseInfo { [return: MarshalAs(UnmanagedType.IUnknown)] get; }

        string CultureName { get; set; }

        int LogHoldTime { get; set; }

        /// <summary>
        /// Both exclusion lists are typed object and therefore cross COM as VARIANTs.
        /// </summary>
        object ExcludedActionTypes { get; set; }

        object ExcludedTargetObjectTypes { get; set; }

        IAdmGeneralLog GeneralLog { get; }

        bool ErrorReportingEnabled { get; set; }

        string ErrorReportingEmails { get; set; }

        string LocalDatabasePath { get; }

        bool SyslogOutputEnabled { get; set; }

        object SyslogServer { get; set; }

        string DatabaseUserName { get; }

        void SetDatabaseType(ADM_LOGDATABASETYPE_ENUM dbTypeArg, [MarshalAs(UnmanagedType.IUnknown)] object dbInfoArg);

        string[] GetDatabaseServers(ADM_LOGDATABASETYPE_ENUM dbTypeArg);

        /// <summary>
        /// GetDatabaseServers returns string[], but GetDatabases returns object[], whose elements
        /// each cross COM as a VARIANT.
        /// </summary>
        object[] GetDatabases(ADM_LOGDATABASETYPE_ENUM dbTypeArg, string serverArg);

        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetDatabase(ADM_LOGDATABASETYPE_ENUM dbTypeArg, string serverArg, string databaseNameArg);

        IAdmServiceLogDatabaseServerCommunicationInfo[] GetCommunicationInfo();

        ADM_COMUNICATIONSTATUS_ENUM GetCommunicationStatus();

        /// <summary>
        /// The Ex overloads repeat the arguments of their plain counterparts and add a user name
        /// and a password, both passed as strings.
        /// </summary>
        void SetDatabaseTypeEx(
            ADM_LOGDATABASETYPE_ENUM dbTypeArg,
            [MarshalAs(UnmanagedType.IUnknown)] object dbInfoArg,
            string usernameArg,
            string passwordArg);

        object[] GetDatabasesEx(
            ADM_LOGDATABASETYPE_ENUM dbTypeArg,
            string serverArg,
            string usernameArg,
            string passwordArg);

        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetDatabaseEx(
            ADM_LOGDATABASETYPE_ENUM dbTypeArg,
            string serverArg,
            string databaseNameArg,
            string usernameArg,
            string passwordArg);

        void ValidateCredential(
            ADM_LOGDATABASETYPE_ENUM dbTypeArg,
            string serverArg,
            string usernameArg,
            string passwordArg);
    }

    [Guid("1259E150-2827-4FAF-9FB2-B2AC2424B940")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmServiceLogDatabaseServerCommunicationInfo
    {
        string AdaxesServiceHostName { get; }

        string AccountName { get; }

        object DatabaseInfo { [return: MarshalAs(UnmanagedType.IUnknown)] get; }

        ADM_COMUNICATIONSTATUS_ENUM Status { get; }

        string ErrorMessage { get; }
    }

    [Guid("F30189FC-837A-4ED3-8912-7D42485436D8")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSetLoggingDatabaseTypeAction : IAdmAction
    {
        ADM_LOGDATABASETYPE_ENUM DatabaseType { get; set; }

        /// <summary>
        /// Both accessors use IUnknown marshaling, as IAdmServiceLog.SetDatabaseType does, so the
        /// same database-info object type fits either one.
        /// </summary>
        object DatabaseInfo { [return: MarshalAs(UnmanagedType.IUnknown)] get; [param: MarshalAs(UnmanagedType.IUnknown)] set; }

        string Username { get; set; }

        string Password { get; set; }
    }
}
