/*
 * Defines the Outlook app mailbox feature, declared public unlike the sibling features. Its only
 * state is the enable flag the base class binds to the constructor's attribute, and FeatureType
 * reports its kind.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Represents a Exchange mailbox OutlookApp feature.
    /// </summary>
    [Serializable]
    public class AdmExchangeMailboxOutlookAppFeature
        : AdmExchangeMailboxFeature
    {
        public AdmExchangeMailboxOutlookAppFeature()
            : base("adm-MsExchOutlookAppEnabled")
        {
        }

        public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
        {
            get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP; }
        }
    }
}
