using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Adds a target container given by a DN template.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmCopyMoveAction2 : IAdmCopyMoveAction
	{
		string TargetContainerDnTemplate { get; set; }

		void PingIAdmCopyMoveAction2();
	}
}
