namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

	/// <summary>
	/// Provides access to Entra ID authentication settings.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("19fb860e-5225-41b0-8b92-a4d5e3cf09e1")]
	public interface IAdmSmtpEntraIdAuth : IAdmSmtpAuth
	{
		/// <summary>
		/// Client Id for Azure app registration.
		/// </summary> 
		string ClientId { get; set; }

		/// <summary>
		/// Tenant Id for Azure app registration.
		/// </summary>
		string TenantId { get; set; }

		/// <summary>
		/// Client secret for Azure app registration.
		/// </summary>
		string ClientSecret { get; set; }

		/// <summary>
		/// Sovereign cloud where Azure app is registered.
		/// </summary>
		AzureNationalCloud NationalCloud { get; set; }
	}
}
