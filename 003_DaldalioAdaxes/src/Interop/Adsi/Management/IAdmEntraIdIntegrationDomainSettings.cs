namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Contains settings for Microsoft Entra ID / Intune integration in a domain.
	/// </summary>
	[ComVisible(true),
		InterfaceType(ComInterfaceType.InterfaceIsDual),
		Guid("A12B3C4D-5E6F-4A1B-8C2D-9E0F1A2B3C4D")]
	public interface IAdmEntraIdIntegrationDomainSettings
	{
		/// <summary>
		/// Gets domain name.
		/// </summary>
		string DomainName { get; }

		/// <summary>
		/// Gets or sets windows device compliance policy that will be used to determine if computer is compliant.
		/// </summary>
		bool WinDevicePolicyEnabled { get; set; }

		/// <summary>
		/// Gets or sets ID of windows device compliance policy that will be used to determine if computer is compliant.
		/// </summary>
		string WinDevicePolicyId { get; set; }

		/// <summary>
		/// Gets or sets macOS device compliance policy that will be used to determine if computer is compliant.
		/// </summary>
		bool MacDevicePolicyEnabled { get; set; }

		/// <summary>
		/// Gets or sets ID of macOs device compliance policy that will be used to determine if computer is compliant.
		/// </summary>
		string MacDevicePolicyId { get; set; }
	}
}
