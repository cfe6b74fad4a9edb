/*
 * Sets up the shared protocol-feature logic for POP3. It passes the POP3 enable, use-defaults,
 * MIME-format and legacy-parameter property names to the base and reports the POP3 feature type.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	[Serializable]
	internal class AdmExchangeMailboxPop3Feature : AdmExchangeMailboxProtocolFeatureBase
	{
		public AdmExchangeMailboxPop3Feature()
			: base( "adm-MsExchPop3Enabled", "adm-MsExchPop3UseProtocolDefaults", "adm-MsExchPop3MsgRetrievalMimeFormat",
				new ProtocolFeatureLegacyParametersValueParameter( "adm-MsExchPop3LegacyParameters" ) )
		{
		}

		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3; }
		}
	}
}
