using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that moves a home directory.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmMoveHomeDirectoryAction : IAdmAction
	{
		string DestinationFolder { get; set; }

		string ShareName { get; set; }
	}
}
