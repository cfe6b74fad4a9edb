/*
 * Wraps msExchOrganizationContainer objects as non-pipelined containers exposing the organization
 * name, the mixed-mode and administrative-groups flags, and lists of the administrative groups and
 * Exchange servers beneath them. Reads and lists go through AdmExchangeHelper, which treats a
 * missing flag as false and searches under this object's path. The setters only Put the new value
 * and do not commit it here. CreatePipelinedObject wraps this instance in
 * AdmExchangeOrganizationPipelined.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
    using Daldalio.Adaxes.Adsi.Metadata;
    using Daldalio.Adaxes.Adsi.Search;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;

    [DirectoryObjectType("msExchOrganizationContainer")]
    public class AdmExchangeOrganization : AdmContainer, IAdmExchangeOrganization
    {
        private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmExchangeOrganizationPipelined), typeof(IAdmExchangeOrganization));

        public AdmExchangeOrganization()
        {
        }

        public AdmExchangeOrganization(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {
        }
        
        /// <summary>
        /// Returns adminDisplayName, or cn when adminDisplayName is not found.
        /// </summary>
        public string OrganizationName
        {
            get
            {
                return AdmExchangeHelper.GetObjectName(this);
            }
        }
        
        public bool MixedMode
        {
            get
            {
                return AdmExchangeHelper.IsOrganizationInMixedMode(this);
            }

            set
            {
                this.Put("msExchMixedMode", value);
            }
        }
        
        public bool AdministrativeGroupsEnabled
        {
            get
            {
                return AdmExchangeHelper.AreAdminGroupsEnabledInOrganization(this);
            }

            set
            {
                this.Put("msExchAdminGroupsEnabled", value);
            }
        }
        
        /// <summary>
        /// Matches msExchAdminGroup objects anywhere beneath this organization.
        /// </summary>
        public IAdmObjects GetAdministrativeGroups()
        {
            return AdmExchangeHelper.GetAdministrativeGroups(this);
        }
        
        public IAdmObjects GetExchangeServers()
        {
            return AdmExchangeHelper.GetExchangeServers(this);
        }
        
        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get
            {
                return objectTypeInfo;
            }
        }

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmExchangeOrganizationPipelined(this);
        }
    }
}
