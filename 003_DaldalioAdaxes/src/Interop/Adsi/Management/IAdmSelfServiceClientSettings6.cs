namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Adds the credential provider that the client wraps.
	/// </summary>
	[ComVisible(true),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	Guid("469D73E8-48F6-41AE-AC04-26A39E00AE53")]
	public interface IAdmSelfServiceClientSettings6 : IAdmSelfServiceClientSettings5
	{
		/// <summary>
		/// Identifier (CLSID) of the wrapped credential provider.
		/// </summary>
		string WrappingCredentialProviderId { get; set; }

		/// <summary>
		/// Display name of the wrapped credential provider.
		/// </summary>
		string WrappingCredentialProviderDisplayName { get; set; }

		/// <summary>
		/// Switches the wrapping of the credential provider on or off.
		/// </summary>
		bool WrappingCredentialProviderEnabled { get; set; }
	}
}
