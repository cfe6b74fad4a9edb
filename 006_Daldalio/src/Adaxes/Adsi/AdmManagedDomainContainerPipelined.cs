using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi {
    /// <summary>
    ///     Represents Adaxes managed domains container pipelined object.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         This object is a pipelined version of the <see cref="Daldalio.Adaxes.Adsi.AdmManagedDomainContainer"/>
    ///         object.
    ///     </para>
    /// </remarks>
    //! <exclude/>
    [ComVisible(true)]
    #pragma warning disable BCL0010
    public class AdmManagedDomainContainerPipelined : AdmContainerPipelined, IAdmManagedDomainContainer2 {
    #pragma warning restore BCL0010
        /// <summary>
        ///     Initializes a new instance of the <see cref="AdmManagedDomainContainerPipelined" /> class.
        /// </summary>
        /// <param name="nonPipelinedObject">The non-pipelined object
        /// from which pipelined version is created.</param>
        public AdmManagedDomainContainerPipelined(AdmManagedDomainContainer nonPipelinedObject) : base(nonPipelinedObject) {
        }

        /// <summary>
        /// Each member delegates unchanged to the non-pipelined object, so validation and
        /// exceptions come from there.
        /// </summary>
        public void EnsureCanConnectToDomain(string domainNameArg) {
            ((IAdmManagedDomainContainer)NonPipelinedObject).EnsureCanConnectToDomain(domainNameArg);
        }

        /// <returns>Returns the initial domain name.</returns>
        public string GetAzureInitialDomainName(string tenantIdArg, string applicationIdArg, string secretArg, AzureNationalCloud nationCloudArg) {
            // Casts to the first interface version; the call needs nothing added in the second
            // version.
            return ((IAdmManagedDomainContainer)NonPipelinedObject).GetAzureInitialDomainName(tenantIdArg, applicationIdArg, secretArg, nationCloudArg);
        }

        /// <returns>Returns the server domain name normalized for storing in Adaxes configuration.</returns>
        public string GetOnPremiseInitialDomainName(string serverNameArg) {
            // This member exists only on the second interface version, so the cast must target
            // that version.
            return ((IAdmManagedDomainContainer2)NonPipelinedObject).GetOnPremiseInitialDomainName(serverNameArg);
        }
    } // class AdmManagedDomainContainerPipelined
}
