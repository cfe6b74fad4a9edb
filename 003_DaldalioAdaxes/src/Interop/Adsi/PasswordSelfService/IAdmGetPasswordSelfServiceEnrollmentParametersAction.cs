using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
	/// <summary>
	/// Represents the action that gets the password self-service enrollment parameters of a user.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	[Guid("1FC050B4-13C6-4875-A0B0-315020BED9CA")]
	public interface IAdmGetPasswordSelfServiceEnrollmentParametersAction : IAdmAction
	{
		/// <summary>
		/// The kind of policy whose enrollment parameters are asked for.
		/// </summary>
		ADM_PSSPOLICYTYPE_ENUM PolicyType { get; set; }
	}
}
