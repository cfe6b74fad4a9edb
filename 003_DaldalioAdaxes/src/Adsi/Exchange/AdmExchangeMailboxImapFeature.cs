/*
 * Supplies the IMAP member of the mailbox feature family: it hands three attribute names and an
 * IMAP legacy-parameters value object to the shared protocol base, reports the IMAP feature type,
 * and re-exposes the base's legacy parameters under the IMAP-specific type.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Protocol parameters for mailbox feature.
    /// </summary>
    [Serializable]
    class AdmExchangeMailboxImapFeature : AdmExchangeMailboxProtocolFeatureBase
    {
        public AdmExchangeMailboxImapFeature()
            : base("adm-MsExchImapEnabled",
                   "adm-MsExchImapUseProtocolDefaults",
                   "adm-MsExchImapMsgRetrievalMimeFormat",
                   new ImapFeatureLegacyParametersValueParameter())
        {
        }


        public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
        {
            get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP; }
        }

        // for privileged callers
        public new AdmExchangeMailboxImapFeatureLegacyParameters LegacyParametersInternal
        {
            get
            {
                // If the base holds parameters of another class, this cast throws; a null value
                // passes through unchanged.
                return (AdmExchangeMailboxImapFeatureLegacyParameters)base.LegacyParametersInternal;
            }

            set
            {
                base.LegacyParametersInternal = value;
            }
        }
    }
}
