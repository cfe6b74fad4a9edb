using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure;

namespace Daldalio.Adaxes.Adsi {
    /// <summary>
    /// 	Represents an Adaxes managed domains container object.
    /// </summary>
    /// <remarks>
    /// 	<para>This object is bound to the <b>adm-ManagedDomainsContainer</b> class in the Adaxes configuration.</para>
    /// </remarks>
    //! <exclude/>
    [DirectoryObjectType("adm-ManagedDomainsContainer")]
    #pragma warning disable BCL0010
    public class AdmManagedDomainContainer : AdmContainer, IAdmManagedDomainContainer2 {
    #pragma warning restore BCL0010
        /// <summary>
        /// Parameterless constructor, used when the object is created before being bound to a
        /// search result.
        /// </summary>
        public AdmManagedDomainContainer() {
        }

        /// <summary>
        /// Binds the wrapper to an existing directory entry found by search.
        /// </summary>
        public AdmManagedDomainContainer(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry) {
        }

        /// <summary>
        /// Validates the specified domain name.
        /// </summary>
        public void EnsureCanConnectToDomain(string domainNameArg) {
            // Null or empty names are rejected before normalization so the caller gets an argument
            // error naming this parameter.
            ExceptionHelper.ThrowIfNullOrEmpty(domainNameArg, "domainNameArg");
            // Only the exception a malformed name raises matters here; the normalized result is
            // discarded, so this call is a pure validation step.
            OnPremiseDomainManager.NormalizeDomainName(domainNameArg);
        }

        /// <summary>
        /// Gets the initial AzureAD domain name.
        /// </summary>
        public string GetAzureInitialDomainName(string tenantIdArg, string applicationIdArg, string secretArg, AzureNationalCloud nationCloudArg) {
            // Tenant and application Ids are trimmed and a blank secret is rejected before any
            // connection is attempted.
            AzureAppDomainCredential credential = AdmManagedDomainHelper.ValidateAndCreateAzureDomainCredential(
                tenantIdArg,
                applicationIdArg,
                secretArg);
            AzureADDomainConnectionInfo info = new AzureADDomainConnectionInfo(nationCloudArg, credential);
            // The initial domain is read from the tenant's verified domains through the shared
            // connector, so this call contacts the cloud service with the given credentials.
            return DirectoryConnectorProvider.Instance.AzureADConnector.DomainManager
                .GetDomainInfo(info).VerifiedDomains.InitialDomain;
        }

        /// <summary>
        /// Returns domain name normalized for storing in Adaxes.
        /// </summary>
        public string GetOnPremiseInitialDomainName(string serverNameArg) {
            ExceptionHelper.ThrowIfNullOrEmpty(serverNameArg, "serverNameArg");
            // The normalized form is what gets stored, so lookups by domain name must use the same
            // normalization.
            return OnPremiseDomainManager.NormalizeDomainName(serverNameArg);
        }

        /// <summary>
        /// Gets the object type information about the class wrapped by this object.
        /// </summary>
        /// <value>Returns an instance of the <see cref="AdmObjectTypeInfo"/> class.</value>
        public override AdmObjectTypeInfo ObjectTypeInfo {
            get { return objectTypeInfo; }
        }

        /// <returns>Returns the created object.</returns>
        protected override AdmObjectPipelined CreatePipelinedObject() {
            // The pipelined wrapper forwards every domain operation back to this object, so
            // behaviour lives here only.
            return new AdmManagedDomainContainerPipelined(this);
        }

        // Object type information.
        private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(
        	typeof(AdmManagedDomainContainerPipelined),
        	typeof(IAdmManagedDomainContainer));
    } // class AdmManagedDomainContainer
}
