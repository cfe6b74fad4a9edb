namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	/// <summary>
	/// Defines Microsoft Online service classes names.
	/// </summary>
	internal static class O365ServiceTargetClasses
	{
		/// <summary>
		/// User object in Microsoft Online managed organization.
		/// </summary>
		public const string User = "User";

		/// <summary>
		/// Tenant object in Microsoft Online service.
		/// </summary>
		public const string Tenant = "Tenant";
	}
}
