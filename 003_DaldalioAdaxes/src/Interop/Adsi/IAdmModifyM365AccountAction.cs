using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that modifies the Microsoft 365 account of an object.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmModifyM365AccountAction : IAdmAction
	{
		ADM_M365ACCOUNT_OPERATION_ENUM Operation { get; set; }

		/// <summary>
		/// Gets or sets the account properties to change in Microsoft 365.
		/// </summary>
		IAdmM365AccountProperties Properties { get; set; }
	}
}
