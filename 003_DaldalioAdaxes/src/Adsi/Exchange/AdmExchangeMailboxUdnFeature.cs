namespace Daldalio.Adaxes.Adsi.Exchange
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi;
    using Utils;
    using Resources;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;

    /// <summary>
    /// <para>Provides access to the UDN enablement interface for an Exchange mailbox.</para>
    /// </summary>
    [Serializable]
    internal class AdmExchangeMailboxUdnFeature : AdmExchangeMailboxFeature
    {
        /// <summary>
        /// <para>Initializes a new instance of the AdmExchangeMailboxUdnFeature class.</para>
        /// </summary>
        public AdmExchangeMailboxUdnFeature() : base("adm-MsExchUdnEnabled") { }

        /// <summary>
        /// Feature backed by the adm-MsExchUdnEnabled property; the feature type identifies it
        /// among the mailbox features.
        /// </summary>
        public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
        {
            get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN; }
        }
    }
}
