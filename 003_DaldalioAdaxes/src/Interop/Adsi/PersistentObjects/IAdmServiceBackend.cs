using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Interface provides backend accesser methods for adsi classes.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "255A50A1-BE91-4c71-878D-0D017FBA248C" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmServiceBackend
	{
		/// <summary>
		/// Service id
		/// </summary>
		string Id { get; }

		/// <summary>
		/// Gets Dns host name.
		/// </summary>
		string DnsHostName { get; }

		/// <summary>
		/// Gets server name which is used.
		/// </summary>
		string ServerName { get; }

		/// <summary>
		/// LDAP port number
		/// </summary>
		int PortNumber { get; }

		/// <summary>
		/// SSl LDAP port number
		/// </summary>
		int PortNumberSsl { get; }

		/// <summary>
		/// Gets configuration container path by name, for example GetConfigurationContainerPath(&quot;dynamic&quot;)
		/// </summary>
		/// <param name="containerName">Configuration container name.</param>
		/// <returns>Configuration container path.</returns>
		string GetConfigurationContainerPath(string containerName);
	}
}
