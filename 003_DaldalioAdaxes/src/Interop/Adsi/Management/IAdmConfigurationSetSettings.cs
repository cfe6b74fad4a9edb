namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides access to the settings of the configuration set that the Adaxes services share.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("34C5BB3F-9747-4572-ABD4-611826AD7EEB")]
	public interface IAdmConfigurationSetSettings : IAdmTop
	{
		/// <summary>
		/// Manages the administrators of the configuration set.
		/// </summary>
		IAdmConfigurationSetAdministratorManager AdministratorManager { get; }

		/// <summary>
		/// Gets the DNS host names of the services that share the configuration set.
		/// </summary>
		string[] GetServicesDnsHostNames();
	}
}
