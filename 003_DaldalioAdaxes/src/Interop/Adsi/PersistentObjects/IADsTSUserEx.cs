/*
 * Extends the user interface with Terminal Services settings: profile, home and work paths, the
 * home drive and the initial program. It also has integer options for logon, remote control,
 * session time limits, reconnection and mapping client drives or printers. Declaration order fixes
 * each member's COM slot, so new members belong at the end.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[CLSCompliant(false), ComImport]
	[Guid("C4930E79-2989-4462-8A60-2FCF2F2955EF")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IADsTSUserEx : IADsUser	
	{
		#region Public Properties

		string TerminalServicesProfilePath { get; set; }

		string TerminalServicesHomeDirectory { get; set; }

		string TerminalServicesHomeDrive { get; set; }

		int AllowLogon { get; set; }

		int EnableRemoteControl { get; set; }

		int MaxDisconnectionTime { get; set; }
		
		int MaxConnectionTime { get; set; }

		int MaxIdleTime { get; set; }

		int ReconnectionAction { get; set; }

		int BrokenConnectionAction { get; set; }

		int ConnectClientDrivesAtLogon { get; set; }

		int ConnectClientPrintersAtLogon { get; set; }

		int DefaultToMainPrinter { get; set; }
		
		string TerminalServicesWorkDirectory { get; set; }

		string TerminalServicesInitialProgram { get; set; }

		#endregion
	}
}
