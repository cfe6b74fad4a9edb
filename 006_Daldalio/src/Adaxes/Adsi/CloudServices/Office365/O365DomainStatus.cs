namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	/// <summary>
	/// The possible status descriptions for a domain.
	/// </summary>
	public enum O365DomainStatus
	{
		/// <summary>
		/// The domain has not been verified.
		/// </summary>
		Unverified = 0,
		/// <summary>
		/// The domain has been verified.
		/// </summary>
		Verified = 1,
		/// <summary>
		/// The domain is under deletion.
		/// </summary>
		PendingDeletion = 2
	}
}
