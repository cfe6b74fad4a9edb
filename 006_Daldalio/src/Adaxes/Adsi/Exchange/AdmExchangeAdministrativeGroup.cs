using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Exchange administration group.
    /// </summary>
    [DirectoryObjectType("msExchAdminGroup")]
    public class AdmExchangeAdministrativeGroup : AdmContainer, IAdmExchangeAdministrativeGroup
    {
        private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(
            typeof(AdmExchangeAdministrativeGroupPipelined),
            typeof(IAdmExchangeAdministrativeGroup));

        public AdmExchangeAdministrativeGroup()
        {
        }

        public AdmExchangeAdministrativeGroup(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {
        }

        /// <summary>
        /// Returns the group's name.
        /// </summary>
        public string GroupName
        {
            // Name, default flag, servers and display name are all worked out by AdmExchangeHelper
            // from this object.
            get { return AdmExchangeHelper.GetObjectName(this); }
        }

        /// <summary>
        /// Specifies whether this is the default group.
        /// </summary>
        public bool IsDefaultGroup
        {
            get { return AdmExchangeHelper.IsAdminGroupDefault(this); }
        }

        /// <summary>
        /// Get servers of this group.
        /// </summary>
        public IAdmObjects GetExchangeServers()
        {
            return AdmExchangeHelper.GetExchangeServers(this);
        }

        public string BuildFullDisplayName()
        {
            return AdmExchangeHelper.BuildAdminGroupFullDisplayName(this);
        }

        /// <summary>
        /// Contains information about the latest version
        /// of the type of the class.
        /// </summary>
        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            // One shared type info for all instances, naming the pipelined class and the
            // interface.
            get { return objectTypeInfo; }
        }

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            // Returns the pipelined wrapper for the type named in objectTypeInfo.
            return new AdmExchangeAdministrativeGroupPipelined(this);
        }
    }
}
