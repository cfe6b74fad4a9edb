using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Provider main adsi interfaces, for example: IAdmJobQueue.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "DADCB9DF-83C4-4C68-B7FF-7604ED9538F3" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmServiceObjectProvider
	{
		/// <summary>
		/// Gets main service object.
		/// </summary>
		/// <param name="objectIdArg">Id of requesting object.</param>
		/// <returns>Interface of requesting object.</returns>
		[return: MarshalAs( UnmanagedType.IUnknown )]
		object GetServiceObject(ADM_SERVICEOBJECTID_ENUM objectIdArg);
	}
}
