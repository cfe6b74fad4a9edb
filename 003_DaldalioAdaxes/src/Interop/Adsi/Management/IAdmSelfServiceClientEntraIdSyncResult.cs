namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System;
	using System.Runtime.InteropServices;

	using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

	/// <summary>
	/// Provides access to the Adaxes Self-Service Client Entra ID / Intune sync information.
	/// </summary>
	[ComVisible(true),
		InterfaceType(ComInterfaceType.InterfaceIsDual),
		Guid("6C4F2F9B-4926-4600-B8A7-536858547176")]
	public interface IAdmSelfServiceClientEntraIdSyncResult
	{
		/// <summary>
		/// Gets type of since that was synced <see cref="ADM_PSSCLIENTENTRASYNCTYPE_ENUM"/>.
		/// </summary>
		ADM_PSSCLIENTENTRASYNCTYPE_ENUM Type { get; }

		/// <summary>
		/// Gets name of the Adaxes SSC domain.
		/// </summary>
		string DomainName { get; }

		/// <summary>
		/// Gets or sets ID fo the compliance policy.
		/// </summary>
		string PolicyId { get; set; }

		/// <summary>
		/// Gets or sets a <see cref="bool"/> value indicating whether sync request was succeded.
		/// </summary>
		bool Success { get; set; }

		/// <summary>
		/// Gets or sets date when the sync request was made.
		/// </summary>
		DateTime Date { get; set; }

		/// <summary>
		/// Gets or sets error. Not null if <see cref="IAdmSelfServiceClientEntraIdSyncResult.Success"/> is <see langword="false" />.
		/// </summary>
		string Error { get; set; }
	}
}
