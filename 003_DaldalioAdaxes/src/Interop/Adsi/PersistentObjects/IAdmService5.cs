/*
 * Extends IAdmService4 with the service's current time, logon session creation, object opening
 * under a session, and an instance identifier.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[ComVisible( true ) ]
	[Guid( "FAD86756-59A2-4f25-8E03-45F597551E29" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmService5 : IAdmService4
	{
		DateTime CurrentDateTime { get; }

		IAdmLogonSession CreateLogonSession(string usernameArg, string passwordArg);

		/// <summary>
		/// The session argument can come from CreateLogonSession above.
		/// </summary>
		object OpenObject2(string pathArg, IAdmLogonSession logonSessionArg, bool useFastBindArg);
		string InstanceId { get; }
	}
}
