/*
 * Versioned dual COM interface that extends IAdmService3 with one more service accessor.
 */
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[ComVisible( true ) ]
	[Guid("10219BA9-5CF3-4B8E-84EB-422F59907CE1")]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmService4 : IAdmService3
	{
		/// <summary>
		/// Sits alongside IAdmService3's cookie-based create and get manager methods.
		/// </summary>
		IAdmSelfPasswordResetManagerFactory GetSelfPasswordResetManagerFactory();
	}
}
