/*
 * Configuration of an on-premise managed domain: service account credentials and SSL usage,
 * selected in JSON by the OnPremise discriminator.
 */
using Daldalio.Adaxes.Models.Common;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
    public class OnPremiseDomainConfigDto : ManagedDomainConfigDto
    {
        public const string TypeName = "OnPremise";

        public UserCredentialDto? ServiceAccount { get; set; }

        public OnPremiseDomainSslUsage SslUsage { get; set; }
    }
}
