using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Collections of all available Adaxes services.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "5383D9E7-60E5-42EC-8E09-4C91F6AC4730" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmServices2 : IAdmServices
	{
		/// <summary>
		/// Gets first available service.
		/// </summary>
		/// <param name="requiredVersionArg">The service version requirements
		/// (e.g. "4.0+c1", "5.0c3n").</param>
		/// <returns>Service object.</returns>
		IAdmService GetFirstAvailable(string requiredVersionArg);
	}
}
