using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Context of AdmService object.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "59E37424-A906-4061-A075-197D188AD111" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmServiceContext : IAdmServiceObjectProvider
	{
		/// <summary>
		/// Gets the host.
		/// </summary>
		/// <value>The host.</value>
		string Host { get; }

		/// <summary>
		/// Gets the Adaxes version.
		/// </summary>
		/// <value>The version.</value>
		System.Version Version { get; }


		/// <summary>
		/// Gets instance id (when service is local instance will be accessible without host in path).
		/// </summary>
		Guid InstanceId { get; }


		/// <summary>
		/// Gets configuration set id (if this context is local will be empty value).
		/// </summary>
		Guid ConfigurationSetId { get; }


		/// <summary>
		/// Gets the directory schema.
		/// </summary>
		/// <value>The schema.</value>
		IServiceDirectorySchema Schema { get; }

		/// <summary>
		/// Gets the value indicating is the local context.
		/// </summary>
		/// <value><c>true</c> if [local service context]; otherwise, <c>false</c>.</value>
		bool LocalServiceContext { get; }
	}
}
