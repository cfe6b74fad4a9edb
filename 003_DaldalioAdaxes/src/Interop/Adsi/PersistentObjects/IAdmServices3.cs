using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Collections of all available Adaxes services.
	/// </summary>
	[ComVisible( true ) ]
	[Guid("486A6802-E250-40E1-9228-BE1E73FC5BAD")]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmServices3 : IAdmServices2
	{
		/// <summary>
		/// Exclude services to be able to used as a single entitiy
		/// </summary>
		/// <returns>Service object</returns>
		IAdmServices EnsureAllFromSameConfigurationSet();
	}
}
