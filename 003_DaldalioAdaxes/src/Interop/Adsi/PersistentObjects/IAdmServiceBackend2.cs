using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Interface provides additional backend accesser methods for adsi classes.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "A48EA2FA-F385-4107-8806-B50A725E2884" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmServiceBackend2
	{
		/// <summary>
		/// Gets configuration container guid, for example GetConfigurationContainerGuid(&quot;dynamic&quot;)
		/// </summary>
		/// <param name="containerName">Configuration container name.</param>
		/// <returns>Configuration container guid.</returns>
		Guid GetConfigurationContainerGuid(string containerName);
	}
}
