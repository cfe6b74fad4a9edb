/*
 * Defines the MAPI mailbox feature. It adds no parameters, so its state is only the enable flag
 * the base class binds to the attribute named in the constructor, and FeatureType reports its
 * kind.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Represents a Exchange mailbox Mapi feature.
    /// </summary>
    [Serializable]
    internal class AdmExchangeMailboxMapiFeature
        : AdmExchangeMailboxFeature
    {
        public AdmExchangeMailboxMapiFeature()
            : base("adm-MsExchMapiEnabled")
        {
        }

        public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
        {
            get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI; }
        }
    }
}
