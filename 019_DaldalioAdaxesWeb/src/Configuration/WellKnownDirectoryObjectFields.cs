/*
 * Constant names of well-known fields, all sharing the wkfield- prefix. They cover the address,
 * computer join rights and creation options, password expiration, computer role and the
 * create-mailbox form.
 */
namespace Daldalio.Adaxes.Web.Configuration
{
	#region WellKnownDirectoryObjectFields

	public static class WellKnownDirectoryObjectFields
	{
		public const string Address = "wkfield-address";
		public const string PrincipalCanJoinComputer =
			"wkfield-principalCanJoinComputer";
		public const string PasswordExpiration = "wkfield-passwordExpiration";
		public const string CreateComputerOptions =
			"wkfield-createComputerOptions";
		public const string ComputerRole = "wkfield-computerRole";
		public const string ShowCreateMailboxForm = "wkfield-showCreateMailboxForm";
	}

	#endregion
}
