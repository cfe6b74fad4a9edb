namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System;

	/// <summary>
	/// The legacy IMAP4 parameters of a mailbox; an unset value reads as empty IMAP parameters.
	/// </summary>
	[Serializable]
	internal class ImapFeatureLegacyParametersValueParameter : ProtocolFeatureLegacyParametersValueParameter
	{
		public ImapFeatureLegacyParametersValueParameter()
			: base("adm-MsExchImapLegacyParameters")
		{
		}

		protected override AdmExchangeMailboxProtocolFeatureLegacyParameters CreateEmptyValue()
		{
			return new AdmExchangeMailboxImapFeatureLegacyParameters();
		}
	}
}
