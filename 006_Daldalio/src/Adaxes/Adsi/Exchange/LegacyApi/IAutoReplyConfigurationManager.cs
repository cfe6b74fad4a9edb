namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
	/// <summary>
	/// Represents an object that manipulates
	/// <see cref="AdmExchangeMailboxAutoReplyConfiguration">auto reply configurations</see>.
	/// </summary>
	internal interface IAutoReplyConfigurationManager
	{
		/// <summary>
		/// Gets mailbox auto reply configuration.
		/// </summary>
		AdmExchangeMailboxAutoReplyConfiguration GetMailboxAutoReplayConfiguration();

		/// <summary>
		/// Sets the specified mailbox auto reply configuration.
		/// </summary>
		/// <param name="autoReplyConfiguration">A configuration to set.</param>
		void SetMailboxAutoReplayConfiguration(AdmExchangeMailboxAutoReplyConfiguration autoReplyConfiguration);
	}
}
