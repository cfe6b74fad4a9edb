namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Represents a Microsoft Intune policy within a domain.
	/// </summary>
	[ComVisible(true),
		InterfaceType(ComInterfaceType.InterfaceIsDual),
		Guid("7E6D5C4B-3A21-4F2E-ADEC-0123456789AB")]
	public interface IAdmEntraIdDomainPolicy
	{
		/// <summary>
		/// ID of a policy.
		/// </summary>
		string Id { get; set; }

		/// <summary>
		/// Name of a policy.
		/// </summary>
		string DisplayName { get; set; }
	}
}
