/*
 * COM-visible pipelined counterpart of AdmExchangeOrganization, constructed around the
 * non-pipelined instance. Each member repeats the non-pipelined logic but passes this object to
 * AdmExchangeHelper, so searches and bindings use this object's Pipelined flag.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [ComVisible(true)]
    public class AdmExchangeOrganizationPipelined : AdmContainerPipelined, IAdmExchangeOrganization
    {
        public AdmExchangeOrganizationPipelined(AdmExchangeOrganization nonPipelinedObject)
            : base(nonPipelinedObject)
        {
        }
        
        public string OrganizationName
        {
            get
            {
                return AdmExchangeHelper.GetObjectName(this);
            }
        }
        
        /// <summary>
        /// The getter treats a missing msExchMixedMode as false, and the setter writes through this
        /// object's Put without saving.
        /// </summary>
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
        
        public IAdmObjects GetAdministrativeGroups()
        {
            return AdmExchangeHelper.GetAdministrativeGroups(this);
        }
        
        /// <summary>
        /// Results are bound in this object's pipelined mode.
        /// </summary>
        public IAdmObjects GetExchangeServers()
        {
            return AdmExchangeHelper.GetExchangeServers(this);
        }
    }
}
