/*
 * Process-wide singleton that describes the locally running service and hands out its service
 * objects. Each property reads its value from environment, assembly or backend information on
 * every access instead of caching it, and LocalServiceContext is fixed at true. GetServiceObject
 * maps a requested service object ID to a shared manager, factory or query object; IDs it does not
 * map, and the self profile ID, throw ServiceNotSupportFeatureException. The singleton is also
 * passed to criteria parsing as its service context.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils
{
    internal class ServiceContext : IAdmServiceContext, IAdmServiceObjectProvider
    {
        /// <summary>
        /// Created once when the type is initialized; the private constructor makes this the only
        /// instance.
        /// </summary>
        public static ServiceContext Instance { get; } = new ServiceContext();

        private ServiceContext()
        {
        }

        public string Host
        {
            get
            {
                return AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;
            }
        }

        public Version Version
        {
            get
            {
                // The version of the assembly that contains this class, read again on each access.
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        public Guid InstanceId
        {
            get
            {
                return Backend.BackendInfo.Instance.ServiceInstanceId;
            }
        }

        public Guid ConfigurationSetId
        {
            get
            {
                return Backend.BackendInfo.Instance.ConfigurationSetId;
            }
        }

        public Directory.Schema.IServiceDirectorySchema Schema
        {
            get
            {
                return Directory.Schema.ServiceDirectorySchemaProvider.Schema;
            }
        }

        public bool LocalServiceContext
        {
            get
            {
                return true;
            }
        }

        public object GetServiceObject(ADM_SERVICEOBJECTID_ENUM objectIdArg)
        {
            // Each supported ID maps to one provider object; the return type is object, so callers
            // must cast the result to the type expected for that ID.
            switch (objectIdArg)
            {
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_NOTICEBOARD:    return Management.AdmServiceNoticeBoardManager.GetInstance().NoticeBoard;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_ADAXESCONFIGQUERIES:  return Management.QueriesObjectsFactory.Instance.ConfigurationQueries;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_EXCHANGEQUERIES:  return Management.QueriesObjectsFactory.Instance.ExchangeQueries;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_SPRMANAGERFACTORY:      return Adaxes.PasswordSelfService.AdmSelfPasswordResetManagerFactory.GetInstance();
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_USERNAMEOPS:    return Adaxes.Utils.AdmUsernameOpsManager.GetInstance();
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MULTIFACTORAUTHQUERIES:     return Management.QueriesObjectsFactory.Instance.MultifactorAuthenticationQueries;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_AUTHPROVIDER: return Adaxes.AccessControl.Auth.AuthenticationManager.Instance;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_APPROVALREQUESTOPS: return Adaxes.ApprovalRequests.ApprovalRequestOpsManager.GetInstance();
                // The self profile ID is recognized but unsupported here, and it raises the same
                // exception as an unknown ID.
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_SELFPROFILE: throw new ServiceNotSupportFeatureException();
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_RULEBASEDGROUPQUERIES: return Management.QueriesObjectsFactory.Instance.RuleBasedGroupQueries;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MANAGEDDOMAINSOPS: return Directory.Configuration.ManagedDomainsOpsManager.Instance;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_ATTRFRIENDLYNAMES: return Management.AttributeFriendlyNamesCache.Instance;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_DIRECTORYOBJECTREQUIREMENTSFACTORY: return Adsi.Utils.ObjectRequirements.DirectoryObjectRequirementsProvider.Instance;
                default: throw new ServiceNotSupportFeatureException();
            }
        }
    }
}
