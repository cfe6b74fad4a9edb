namespace Daldalio.Adaxes.Directory.Configuration
{
	/// <summary>
	/// Directory internal enumeration.
	/// </summary>
	public enum ManagedDomainStatus
	{
		/// <summary>
		/// Domain or forest is waiting for directory or schema initialization.
		/// </summary>
		WaitingForInitialization = 0,

		/// <summary>
		///  Domain or forest initialization complete, domain or forest is inactive.
		/// </summary>
		Inactive = 1,

		/// <summary>
		/// Domain or forest is being used by current configuration.
		/// </summary>
		Operating = 2
	}
}
