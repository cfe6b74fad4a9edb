namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Adds the position of the client's link on the login screen.
	/// </summary>
	[ComVisible(true),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	Guid("E8B705BF-D33B-486B-870D-4CC1FC3DBD91")]
	public interface IAdmSelfServiceClientSettings4 : IAdmSelfServiceClientSettings3
	{
		/// <summary>
		/// Where the client shows its link on the login screen.
		/// </summary>
		ADM_LOGINSCREENPOSITION_ENUM PositionOnLoginScreen { get; set; }

		/// <summary>
		/// Pings this object to make sure the RPC proxy is connected
		/// </summary>
		/// <remarks>Not to use directly</remarks>
		void PingIAdmSelfServiceClientSettings4();
	}
}
