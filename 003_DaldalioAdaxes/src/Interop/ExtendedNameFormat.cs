namespace Daldalio.Adaxes.Interop
{
	/// <summary>
	/// The name formats of GetUserNameEx and GetComputerObjectName (secext.h EXTENDED_NAME_FORMAT).
	/// </summary>
	public enum ExtendedNameFormat
	{
		Unknown = 0,
		FullyQualifiedDN = 1,
		SamCompatible = 2,
		Display = 3,
		UniqueId = 6,
		Canonical = 7,
		UserPrincipal = 8,
		CanonicalEx = 9,
		ServicePrincipal = 10,
		DnsDomain = 12,
		GivenName = 13,
		Surname = 14,
	}
}
