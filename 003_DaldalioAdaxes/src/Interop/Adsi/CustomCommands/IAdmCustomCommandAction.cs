using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CustomCommands
{
	/// <summary>
	/// Represents the action that runs a custom command with its arguments.
	/// </summary>
	[Guid("462DC7CC-291D-415B-BD01-CB0F9520A419")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmCustomCommandAction : IAdmAction
	{
		/// <summary>
		/// The identifier of the custom command (a GUID in braces).
		/// </summary>
		string CustomCommandId { get; set; }

		string CustomCommandName { get; set; }

		/// <summary>
		/// The arguments; they must belong to the command given by CustomCommandId.
		/// </summary>
		IAdmCustomCommandArguments Arguments { get; set; }
	}
}
