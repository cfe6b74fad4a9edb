/*
 * Wraps msExchExchangeServer objects as non-pipelined containers whose members all delegate to
 * AdmExchangeHelper. The name comes from adminDisplayName or cn, the directory server from the TCP
 * entry of networkAddress, and the version from the first serialNumber value. Database listings
 * depend on that version, and the display name depends on the enclosing organization and
 * administrative group. CreatePipelinedObject wraps this instance in AdmExchangeServerPipelined.
 */
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [DirectoryObjectType("msExchExchangeServer")]
    public class AdmExchangeServer : AdmContainer, IAdmExchangeServer
    {
        private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmExchangeServerPipelined), typeof(IAdmExchangeServer));

        public AdmExchangeServer()
        {
        }

        public AdmExchangeServer(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {
        }
        
        public string ServerName
        {
            get
            {
                return AdmExchangeHelper.GetObjectName(this);
            }
        }
        
        /// <summary>
        /// Throws the not-set COM error when no networkAddress entry uses ncacn_ip_tcp.
        /// </summary>
        public string DirectoryServer
        {
            get
            {
                return AdmExchangeHelper.GetExchangeServerFqdnName(this);
            }
        }
        
        public IAdmVersion GetExchangeVersion()
        {
            return AdmExchangeHelper.GetServerExchangeVersion(this);
        }
        
        public IAdmObjects GetStorageGroups()
        {
            return AdmExchangeHelper.GetStorageGroups(this);
        }
        
        /// <summary>
        /// For version major 14 and higher, databases are matched by owning server under the
        /// organization; older versions search beneath this server.
        /// </summary>
        public IAdmObjects GetMailboxStorageDatabases()
        {
            return AdmExchangeHelper.GetMailboxStorageDatabases(this);
        }
        
        public IAdmObjects GetPublicStorageDatabases()
        {
            return AdmExchangeHelper.GetPublicStorageDatabases(this);
        }
        
        /// <summary>
        /// For example, EX1 in Org1 gives "EX1 (Org1\AG1)" when administrative groups are enabled
        /// and the group is AG1, and otherwise gives "EX1 (Org1)".
        /// </summary>
        public string BuildFullDisplayName()
        {
            return AdmExchangeHelper.BuildExchangeServerFullDisplayName(this);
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
            return new AdmExchangeServerPipelined(this);
        }
    }
}
