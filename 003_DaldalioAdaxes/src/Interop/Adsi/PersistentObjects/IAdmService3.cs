using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.Utils;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Adm service interface
	/// </summary>
	[ComVisible( true ) ]
	[Guid("7E5A133B-A99C-4064-A9D1-FC82202BDEC4")]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmService3 : IAdmService2
	{
		/// <summary>
		/// Creates self password reset manager.
		/// </summary>
		/// <param name="userNameArg">Name of domain user for password reset.</param>
		/// <param name="uiHostnameArg">Name of host where synchronous UI is created.</param>
		/// <param name="cookieArg">Cookie string.</param>
		/// <returns>Self password reset manager.</returns>
		IAdmSelfPasswordResetManager CreateSelfPasswordResetManager(string userNameArg, string uiHostnameArg, out string cookieArg);

		/// <summary>
		/// Gets self password reset manager.
		/// </summary>
		/// <param name="cookieArg">Cookie string.</param>
		/// <returns>Self password reset manager.</returns>
		IAdmSelfPasswordResetManager GetSelfPasswordResetManager(string cookieArg);

		/// <summary>
		/// Gets username operations.
		/// </summary>
		/// <returns>Username operations.</returns>
		IAdmUsernameOps GetUsernameOps();
	}
}
