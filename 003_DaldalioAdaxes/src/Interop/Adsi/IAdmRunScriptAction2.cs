using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Adds running the script as another user, and the action that gives the script its context.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmRunScriptAction2 : IAdmRunScriptAction
	{
		/// <summary>
		/// Determines whether PowerShell is installed on the computer where the service runs.
		/// </summary>
		bool PowerShellInstalled { get; }

		/// <summary>
		/// Checks that the script can be run as the given principal; throws when it cannot.
		/// </summary>
		void CanRunAs(string principalArg, string passwordArg);

		/// <summary>
		/// Makes the script run as the given principal.
		/// </summary>
		void RunAs(string principalArg, string passwordArg);

		/// <summary>
		/// Gets or sets the action in whose context the script runs.
		/// </summary>
		IAdmAction ContextAction { get; set; }

		void PingIAdmRunScriptAction2();
	}
}
