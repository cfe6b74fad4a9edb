using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Adm service interface
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "45C320D5-7FA2-43AB-86BF-A294A1F514A9" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmService2 : IAdmService
	{
		/// <summary>
		/// Gets configuration queries.
		/// </summary>
		/// <returns>Configuration queries.</returns>
		IAdmConfigurationQueries GetConfigurationQueries();

		/// <summary>
		/// Gets exchange queries.
		/// </summary>
		/// <returns>Exchange queries.</returns>
		IAdmExchangeQueries GetExchangeQueries();
	}
}
