using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that sets the account options of a user.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	[Guid("A82D9824-B659-4F88-83CE-8FA809FC05FD")]
	public interface IAdmSetAccountOptionsAction : IAdmSetPropertiesAction
	{
	}
}
