namespace Daldalio.Adaxes.Adsi.Exchange
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi;
    using Utils;
    using Resources;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;

    /// <summary>
    /// <para>Provides access to the UIS enablement interface for an Exchange mailbox.</para>
    /// </summary>
    [Serializable]
    internal class AdmExchangeMailboxUisFeature : AdmExchangeMailboxFeature
    {
        /// <summary>
        /// <para>Initializes a new instance of the AdmExchangeMailboxUisFeature class.</para>
        /// </summary>
        public AdmExchangeMailboxUisFeature() : base("adm-MsExchUisEnabled") { }

        /// <summary>
        /// Feature backed by the adm-MsExchUisEnabled property; the feature type identifies it
        /// among the mailbox features.
        /// </summary>
        public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
        {
            get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS; }
        }
    }
}
