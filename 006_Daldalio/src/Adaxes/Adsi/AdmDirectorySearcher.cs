using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Values of the directory searches the directory objects run.
	/// </summary>
	internal static class AdmDirectorySearcher
	{
		/// <summary>
		/// The attribute list that asks a search for no attributes at all (only the found objects'
		/// names), <see cref="LdapConstants.NoAttributes"/>.
		/// </summary>
		public const string NoAttributesOid = LdapConstants.NoAttributes;
	}
}
