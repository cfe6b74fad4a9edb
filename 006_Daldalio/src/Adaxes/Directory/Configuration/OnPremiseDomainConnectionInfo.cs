/*
 * Pairs a domain name with an on-premises credential for connecting to that domain. Both values
 * can be set through the constructor or through the properties later on.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Directory.Configuration
{
    /// <summary>
    /// Keeps a domain name paired with its on-premises credential; DomainCredential exposes that
    /// same credential through the base type.
    /// </summary>
    public class OnPremiseDomainConnectionInfo : DomainConnectionInfoBase
    {
        private string domainName;
        private OnPremiseDomainCredential domainCredential;

        /// <summary>
        /// Leaves the name and the credential null until the properties are set.
        /// </summary>
        public OnPremiseDomainConnectionInfo() : base()
        {
        }

        public OnPremiseDomainConnectionInfo(string domainName, OnPremiseDomainCredential domainCredential)
        {
            this.domainName = domainName;
            this.domainCredential = domainCredential;
        }

        /// <summary>
        /// Reads the same field as OnPremiseDomainCredential, so setting that property also changes
        /// what this returns.
        /// </summary>
        public override DomainCredentialBase DomainCredential => domainCredential;

        public string DomainName
        {
            get
            {
                return domainName;
            }

            set
            { 
                domainName = value;
            }
        }

        /// <summary>
        /// Returns the credential as its concrete type, so callers need no cast from
        /// DomainCredential.
        /// </summary>
        public OnPremiseDomainCredential OnPremiseDomainCredential
        {
            get
            {
                return domainCredential;
            }

            set
            { 
                domainCredential = value;
            }
        }
    }
}
