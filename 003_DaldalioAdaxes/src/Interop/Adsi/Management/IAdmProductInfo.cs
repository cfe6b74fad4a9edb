namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System;
	using System.Runtime.InteropServices;

	using Daldalio.Adaxes.Interop.Adsi.Criteria;

	/// <summary>
	/// Provides access to the product information.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("12C8DCC0-79C6-45cf-BC06-6033ED6992DA")]
	public interface IAdmProductInfo
	{
		/// <summary>
		/// Gets the product name.
		/// </summary>
		/// <value>The product name.</value>
		string ProductName { get; }

		/// <summary>
		/// Gets the product version.
		/// </summary>
		IAdmVersion ProductVersion { get; }

		/// <summary>
		/// Gets the license info as human readable string.
		/// </summary>
		/// <value>The license info.</value>
		string LicenseInfo { get; }

		/// <summary>
		/// Gets the license info in html format.
		/// </summary>
		string LicenseInfoHtml { get; }

		/// <summary>
		/// Gets the license agreement text.
		/// </summary>
		/// <value>The license agreement.</value>
		string LicenseAgreement { get; }

		/// <summary>
		/// Gets the license agreement in html format.
		/// </summary>
		string LicenseAgreementHtml { get; }

		/// <summary>
		/// Gets the number of user accounts allowed by license.
		/// </summary>
		/// <value>Allowed user accounts.</value>
		int AllowedUserAccounts { get; }

		/// <summary>
		/// Gets the criteria for all licensed user accounts.
		/// </summary>
		IAdmCriteria UserAccountCriteria { get; }

		/// <summary>
		/// Calculates the user accounts using criteria defined in the license.
		/// </summary>
		int CalculateUserAccounts();
	}
}
