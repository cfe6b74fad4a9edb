namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Third version of the configuration set settings.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("B4609672-A251-46CC-8F45-A6B8BF615632")]
	public interface IAdmConfigurationSetSettings3 : IAdmConfigurationSetSettings2
	{
		/// <summary>
		/// Pings this object to make sure the RPC proxy is connected
		/// </summary>
		/// <remarks>Not to use directly</remarks>
		void PingIAdmConfigurationSetSettings3();
	}
}
