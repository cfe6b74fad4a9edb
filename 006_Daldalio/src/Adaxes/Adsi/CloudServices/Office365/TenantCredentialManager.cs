/*
 * Configures the credential manager base class for Office 365 tenants. A single shared instance
 * uses the configured top container as its base path and the LocalDataStorageId property.
 */
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    internal class TenantCredentialManager : DirectoryPropertyDependentCredentialManager
    {
        private static readonly TenantCredentialManager instance = new TenantCredentialManager();

        public static TenantCredentialManager Instance
        {
            get { return instance; }
        }

        private const string name = "O365TenantCredentialManager";
        protected override string Name
        {
            get { return name; }
        }

        protected override AdsPath BaseContainerPath
        {
            get { return O365ConfigurationSettings.Instance.TopContainerPath; }
        }

        protected override string PropertyName
        {
            get { return AdmPropertyNames.LocalDataStorageId; }
        }        
    }
}
