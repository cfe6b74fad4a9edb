namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Adds the license of the configuration set.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("B0D4B864-2C75-49D7-8702-6A6DF3B9977C")]
	public interface IAdmConfigurationSetSettings2 : IAdmConfigurationSetSettings
	{
		/// <summary>
		/// Pings this object to make sure the RPC proxy is connected
		/// </summary>
		/// <remarks>Not to use directly</remarks>
		void PingIAdmConfigurationSetSettings2();

		/// <summary>
		/// Gets a value indicating whether the stored license is activated.
		/// </summary>
		bool IsLicenseActivated { get; }

		/// <summary>
		/// Stores the license blob (a byte array; null clears it).
		/// </summary>
		void SetLicense(object licenseArg);
	}
}
