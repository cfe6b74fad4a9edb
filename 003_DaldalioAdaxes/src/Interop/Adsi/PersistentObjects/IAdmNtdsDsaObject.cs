using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// The NTDS Settings object of a domain controller.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmNtdsDsaObject : IAdmTop
	{
		/// <summary>
		/// Gets the maximum functional level supported by the domain controller.
		/// </summary>
		ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM MaxSupportedFunctionalLevel { get; }
	}
}
