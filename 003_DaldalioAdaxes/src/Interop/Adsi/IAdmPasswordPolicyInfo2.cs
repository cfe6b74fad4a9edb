using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Adds the account lockout settings of the policy.
	/// </summary>
	[GuidAttribute("0836CACC-1BE4-425F-8E3C-50E482B78489")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmPasswordPolicyInfo2 : IAdmPasswordPolicyInfo
	{
		int LockoutDurationSec { get; }

		/// <summary>
		/// The number of failed logons after which the account is locked out.
		/// </summary>
		int LockoutThreshold { get; }
	}
}
