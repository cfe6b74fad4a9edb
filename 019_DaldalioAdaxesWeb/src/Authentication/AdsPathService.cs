namespace Daldalio.Adaxes.Web.Authentication
{
	/// <summary>
	/// ADSI provider names that an <see cref="Daldalio.Adaxes.Adsi.AdsPath"/> takes as its
	/// namespace, for paths that System.DirectoryServices binds to directly.
	/// </summary>
	internal static class AdsPathService
	{
		/// <summary>
		/// The LDAP provider: the path reads "LDAP://server/DN".
		/// </summary>
		public const string Ldap = "LDAP";

		/// <summary>
		/// The Adaxes provider: the path reads "Adaxes://server/&lt;GUID=...&gt;".
		/// </summary>
		public const string Adaxes = Daldalio.Adaxes.Adsi.AdsPath.DefaultNamespace;
	}
}
