using System;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils
{
    internal class ServiceContext : IAdmServiceContext, IAdmServiceObjectProvider
    {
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
            switch (objectIdArg)
            {
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_NOTICEBOARD:    return Management.AdmServiceNoticeBoardManager.GetInstance().NoticeBoard;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_CONFIGQUERIES:  return Management.QueriesObjectsFactory.Instance.ConfigurationQueries;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_EXCHANGEQUERIES:  return Management.QueriesObjectsFactory.Instance.ExchangeQueries;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_SELFRESET:      return Adaxes.PasswordSelfService.AdmSelfPasswordResetManagerFactory.GetInstance();
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_USERNAMEOPS:    return Adaxes.Utils.AdmUsernameOpsManager.GetInstance();
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MFAQUERIES:     return Management.QueriesObjectsFactory.Instance.MultifactorAuthenticationQueries;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_AUTHMANAGER: return Adaxes.AccessControl.Auth.AuthenticationManager.Instance;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_REQUESTOPS: return Adaxes.ApprovalRequests.ApprovalRequestOpsManager.GetInstance();
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_SELFPROFILE: throw new ServiceNotSupportFeatureException();
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_RULEBASEDGROUPQUERIES: return Management.QueriesObjectsFactory.Instance.RuleBasedGroupQueries;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MANAGEDDOMAINOPS: return Directory.Configuration.ManagedDomainsOpsManager.Instance;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_FRIENDLYNAMECACHE: return Management.AttributeFriendlyNamesCache.Instance;
                case ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_OREX_REQUIREMENT_MANAGER: return Adsi.Utils.ObjectRequirements.DirectoryObjectRequirementsProvider.Instance;
                default: throw new ServiceNotSupportFeatureException();
            }
        }
    }
}
