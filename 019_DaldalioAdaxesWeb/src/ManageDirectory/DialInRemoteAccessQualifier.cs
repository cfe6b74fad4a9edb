namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Specifies remote access policy.
	/// </summary>
	public enum DialInRemoteAccessQualifier
	{
		/// <summary>
		/// Use default policy operations.
		/// </summary>
		ThroughRemoteAccessPolicy = 0,

		/// <summary>
		/// Allow remote connections according to remote access policy operations.
		/// </summary>
		AllowAccess = 1,

		/// <summary>
		/// Deny remote connections according to remote access policy operations.
		/// </summary>
		DenyAccess = 2
	}
}
