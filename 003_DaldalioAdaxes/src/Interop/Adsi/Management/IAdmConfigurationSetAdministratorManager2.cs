namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Adds the name of the default administrator.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("BEC1894E-8EA8-4109-AFC0-76461473E566")]
	public interface IAdmConfigurationSetAdministratorManager2 : IAdmConfigurationSetAdministratorManager
	{
		/// <summary>
		/// Gets the account name of the service's default administrator.
		/// </summary>
		string DefaultAdministratorName { get; }

		/// <summary>
		/// Pings this object to make sure the RPC proxy is connected
		/// </summary>
		/// <remarks>Not to use directly</remarks>
		void Ping();
	}
}
