namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// The USAGE of an LDAP attribute type description (RFC 4512).
	/// </summary>
	public enum AttributeTypeUsage
	{
		UserApplication = 0,
		DirectoryOperation = 1,
		DistributedOperation = 2,
		DsaOperation = 3,
	}
}
