using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that copies or moves an object.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmCopyMoveAction : IAdmAction
	{
		IADsContainer TargetContainer { get; set; }

		string NewName { get; set; }

		/// <summary>
		/// <c>true</c> to move the object, <c>false</c> to copy it.
		/// </summary>
		bool Move { get; set; }
	}
}
