/*
 * Holds SAML sign-in settings: this side's entity id and the provider's entity id, sign-in URL,
 * sign-out URL and certificate. Json.NET builds it through the marked constructor, and every value
 * is read-only after that.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    using System;

    using Newtonsoft.Json;

    [Serializable]
    public class SignInSamlSettings
    {
        private readonly string entityId;

        private readonly string providerEntityId;

        private readonly string providerSignInUrl;

        private readonly string providerSignOutUrl;

        private readonly string providerCertificate;

        [JsonConstructor]
        public SignInSamlSettings(
            string entityId, string providerEntityId, string providerSignInUrl, string providerSignOutUrl, string providerCertificate)
        {
            this.entityId = entityId;
            this.providerEntityId = providerEntityId;
            this.providerSignInUrl = providerSignInUrl;
            this.providerSignOutUrl = providerSignOutUrl;
            this.providerCertificate = providerCertificate;
        }

        public string EntityId
        {
            get { return entityId; }
        }

        public string ProviderEntityId
        {
            get { return providerEntityId; }
        }

        public string ProviderSignInUrl
        {
            get { return providerSignInUrl; }
        }

        public string ProviderSignOutUrl
        {
            get { return providerSignOutUrl; }
        }

        /// <summary>
        /// Left out of JSON output, so serialized settings carry no certificate. When such JSON is
        /// read back, the constructor receives null for this value because no matching property
        /// exists.
        /// </summary>
        [JsonIgnore]
        public string ProviderCertificate
        {
            get { return providerCertificate; }
        }
    }
}
