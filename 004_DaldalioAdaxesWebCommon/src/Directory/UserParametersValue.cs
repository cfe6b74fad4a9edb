using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Directory
{

	/// <summary>
	/// The ADSI representation of a user profile (defined in the userParameters LDAP attribute) is the
	/// UserParamsValue class. This class holds the values of a UserParamsValue instance.
	/// </summary>
	public sealed class UserParametersValue
	{
		private int allowLogon;
		private int brokenConnectionAction;
		private int connectClientDrivesAtLogon;
		private int connectClientPrintersAtLogon;

		private int defaultToMainPrinter;
		private int enableRemoteControl;
		/// <summary>
		/// The path fields are object-typed, but the converter writes only string values. Any other
		/// type is dropped on write.
		/// </summary>
		private object homeDirectory;
		private string homeDrive;
		private object initialProgram;
		private int maxConnectionTime;
		private int maxDisconnectionTime;
		private int maxIdleTime;

		private object profilePath;
		private int reconnectionAction;
		private object workDirectory;

		/// <summary>
		/// Defaults to 1 for logon, drive and printer mapping, default printer, and remote control.
		/// The other values default to 0 or null. A userParameters value that cannot be parsed is
		/// read as these defaults.
		/// </summary>
		public UserParametersValue()
		{
			this.allowLogon = 1;
			this.connectClientDrivesAtLogon = 1;
			this.connectClientPrintersAtLogon = 1;
			this.defaultToMainPrinter = 1;
			this.enableRemoteControl = 1;
		}

		/// <summary>
		/// Json.NET matches the constructor parameters to the JSON property names, so the parameter
		/// names must stay in step with the properties.
		/// </summary>
		[JsonConstructor]
		public UserParametersValue(int allowLogon,
			int brokenConnectionAction,
			int connectClientDrivesAtLogon,
			int connectClientPrintersAtLogon,

			int defaultToMainPrinter,
			int enableRemoteControl,
			object homeDirectory,
			string homeDrive,
			object initialProgram,
			int maxConnectionTime,
			int maxDisconnectionTime,
			int maxIdleTime,

			object profilePath,
			int reconnectionAction,
			object workDirectory)
		{
			this.allowLogon = allowLogon;
			this.brokenConnectionAction = brokenConnectionAction;
			this.connectClientDrivesAtLogon = connectClientDrivesAtLogon;
			this.connectClientPrintersAtLogon = connectClientPrintersAtLogon;

			this.defaultToMainPrinter = defaultToMainPrinter;
			this.enableRemoteControl = enableRemoteControl;
			this.homeDirectory = homeDirectory;
			this.homeDrive = homeDrive;
			this.initialProgram = initialProgram;
			this.maxConnectionTime = maxConnectionTime;
			this.maxDisconnectionTime = maxDisconnectionTime;
			this.maxIdleTime = maxIdleTime;

			this.profilePath = profilePath;
			this.reconnectionAction = reconnectionAction;
			this.workDirectory = workDirectory;
		}

		/// <summary>
		/// Specifies whether dial-in access is on or off for this user. Can be one of the following values. Four-byte integer, default value 1 (allow access).
		///a.	0 (Deny access - Darwin flag adacNoAccess)
		///b.	1 (Allow access - Darwin flag adacAllowAccess)
		///c.	2 (Control access through Remote Access policy - Darwin flag adacControlAccess)
		/// </summary>
		public int AllowLogon
		{
			get { return this.allowLogon; }
		}

		/// <summary>
		/// Specifies the action to take when a connection to the client is broken. The following values are valid. Four-byte integer, default value depends on the Server Edition.
		///a.	1=Disconnect (Darwin flag adacDisconnect)
		///b.	2=Reset (Darwin flag adacReset)
		///c.	3=Idle (Darwin flag adacIdle). This setting is allowed only for Terminal Server sessions.
		/// </summary>
		public int BrokenConnectionAction
		{
			get { return this.brokenConnectionAction; }
		}

		/// <summary>
		/// Specifies whether Terminal Server maps client drives at logon, if the client was configured for this. Can be one of the following values. Four-byte integer, default value 1 (enabled).
		///a.	0 (Disabled - Darwin flag adacDisableClientDriveRemap)
		///b.	1 (Enabled - Darwin flag adacEnableClientDriveRemap)
		/// </summary>
		public int ConnectClientDrivesAtLogon
		{
			get { return this.connectClientDrivesAtLogon; }
		}

		/// <summary>
		/// Specifies whether Terminal Server maps client printers, if the client was configured for this. Can be one of the following values. Four-byte integer, default value 1 (enabled).
		///a.	0 (Disabled - Darwin flag adacDisableClientPrinterRemap)
		///b.	1 (Enabled - Darwin flag adacEnableClientPrinterRemap)
		/// </summary>
		public int ConnectClientPrintersAtLogon
		{
			get { return this.connectClientPrintersAtLogon; }
		}

		/// <summary>
		/// Specifies whether Terminal Server automatically sets the client's default printer as the main printer, if the client was configured for this. Can be one of the following values. Four-byte integer, default value 1 (enabled).
		///a.	0 (Disabled - Darwin flag adacDisableDefaultMainPrinter)
		///   b.	1 (Enabled - Darwin flag adacEnableDefaultMainPrinter)
		/// </summary>
		public int DefaultToMainPrinter
		{
			get { return this.defaultToMainPrinter; }
		}

		/// <summary>
		/// Specifies whether the shadowing for this Terminal Server user is disabled or enabled. Can be one of the following values.
		///a.	0 (Enable remote control access - Darwin flag adacEnableRemoteControl)
		///b.	1 (Enable remote control with user's permission - Darwin flag adacEnableRemoteControlWithUserPermission): The user at the remote session will be asked for permission when an authorized person initiates shadowing.
		///c.	2 (Disable remote control access - Darwin flag adacDisableRemoteControl)
		/// </summary>
		public int EnableRemoteControl
		{
			get { return this.enableRemoteControl; }
		}

		/// <summary>
		/// Specifies the directory mapped by the root drive. This attribute will also be used as the user's current working directory, whenever possible. This is the first choice as the user's current directory if a starting program is not defined or if the starting directory is not accessible.
		/// One-byte string, default value is an empty string. This string can contain environment strings such as %USERPROFILE%.
		/// </summary>
		/// <remarks>
		/// [MSDN]: In dialog boxes, this was setup in a combo box along with UNC names to a list of computers on which the user can maintain a directory.
		/// </remarks>
		public object HomeDirectory
		{
			get { return this.homeDirectory; }
			set { this.homeDirectory = value; }
		}

		/// <summary>
		/// Specifies the drive letter (including a colon) to which the UNC path (specified in HomeDirectory) must be mapped. This parameter is used for MS-DOS (and Windows-based programs) only. Four-byte string, default value is an empty string.
		/// </summary>
		public string HomeDrive
		{
			get { return this.homeDrive; }
		}

		/// <summary>
		/// Specifies the path and file name of the program that Terminal Server automatically starts upon user logon. This attribute is used in conjunction with the WorkDirectory attribute. Default value is an empty string. This string can contain environment strings such as %USERPROFILE%.
		/// </summary>
		public object InitialProgram
		{
			get { return this.initialProgram; }
			set { this.initialProgram = value; }
		}

		/// <summary>
		/// Determines the maximum duration of an active Terminal Server session. Values in milliseconds. If the session times out, the value of the BrokenConnectionAction attribute is applied. Unsigned integer within the range 0 to 2^32-2, default value 0 (do not limit, Darwin flag adacInfinity - Dec. constant 2^32-1).
		/// </summary>
		public int MaxConnectionTime
		{
			get { return this.maxConnectionTime; }
		}

		/// <summary>
		/// Determines the duration to which a disconnected session can remain active on the server. If this limit is reached, the server will delete the disconnected session. An unsigned integer within the range 0 to 2^32-2, default value 0 (do not limit, Darwin flag adacInfinity - Dec. constant 2^32-1). Values in milliseconds.
		/// </summary>
		public int MaxDisconnectionTime
		{
			get { return this.maxDisconnectionTime; }
		}

		/// <summary>
		/// Determines how long Terminal Server keeps a session active without user input. If the Terminal Server session times out, the value of the BrokenConnectionAction attribute is applied. Unsigned integer, within the range 0 to 2^32-2, default value 0 (do not limit, Darwin flag adacInfinity - Dec. constant 2^32-1). Values in milliseconds.
		/// </summary>
		public int MaxIdleTime
		{
			get { return this.maxIdleTime; }
		}

		/// <summary>
		/// Specifies the location of the Terminal Server roaming profile. Default value is an empty string. This string can contain environment strings such as %USERPROFILE%.
		/// </summary>
		public object ProfilePath
		{
			get { return this.profilePath; }
			set { this.profilePath = value; }
		}

		/// <summary>
		/// Specifies whether users can reconnect to their disconnected sessions. This attribute can be one of the following values. Four-byte integer.
		/// a.	0 (Disabled - Darwin flag adacDisableReconnect)
		/// b.	1 (Enabled - Darwin flag adacEnableReconnect)
		/// </summary>
		public int ReconnectionAction
		{
			get { return this.reconnectionAction; }
		}

		/// <summary>
		/// Specifies the directory that serves as the working directory for the initial program (specified in the InitialProgram attribute) and that appears in the Start In box of the Terminal Services program item. One-byte string, default value is an empty string. This string can contain environment strings such as %USERPROFILE%.
		/// </summary>
		public object WorkDirectory
		{
			get { return this.workDirectory; }
			set { this.workDirectory = value; }
		}
	}
}
