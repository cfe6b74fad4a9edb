using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Lync operations of a managed domain.
	/// </summary>
	[ComVisible(true)]
	[Guid("55C09BE6-D8B2-4D37-BCC7-79547D5B7C9E")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmManagedDomainLyncOps
	{
		/// <summary>
		/// Gets the Lync pools available in the domain.
		/// </summary>
		IAdmLyncPoolInfo[] FindAvailableLyncPools();

		/// <summary>
		/// Gets the names of the Lync policies of the given type from the pool's server.
		/// </summary>
		string[] GetAvailableLyncPolicies(string poolFqdnArg, ADM_LYNCPOLICY_ENUM typeArg);
	}
}
