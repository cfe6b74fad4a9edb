using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using System.Security;

namespace Daldalio.Adaxes.Utils.Security
{
    /// <summary>
    /// Keeps mail settings credentials tied to one directory object, found by its
    /// adm-LocalDataStorageId value.
    /// </summary>
    internal class MailSettingsCredentialManager : DirectoryPropertyDependentCredentialManager
    {
        /// <summary>An instance of the <c>MailSettingsCredentialManager</c> class.</summary>
        private static readonly MailSettingsCredentialManager instance = new MailSettingsCredentialManager();

        /// <summary>Gets an instance of the <c>MailSettingsCredentialManager</c> class.</summary>
        public static MailSettingsCredentialManager Instance
        {
            get { return instance; }
        }

        /// <summary>Gets the name of this credential manager.</summary>
        protected override string Name
        {
            // This name is also the file name prefix in file system storage, so renaming it
            // orphans saved credentials.
            get { return "MailSettingsCredentialManager"; }
        }

        /// <summary>Gets a path to the container where the credentials will be saved.</summary>
        protected override AdsPath BaseContainerPath
        {
            get { return AdmConfigurationSetSettings.MailSettingsObjectPath; }
        }

        /// <summary>Gets a scope of search operation for searching an object by its GUID.</summary>
        protected override ADS_SCOPEENUM SearchScope
        {
            // Base scope means only the mail settings object itself is searched, not its children.
            get { return ADS_SCOPEENUM.ADS_SCOPE_BASE; }
        }

        /// <summary>Gets the name of the single-valued attribute that uniquely identifies
        /// the target object among all other objects in the container.</summary>
        protected override string PropertyName
        {
            // This attribute must be single-valued and unique within BaseContainerPath so it maps
            // to exactly one object.
            get { return "adm-LocalDataStorageId"; }
        }
    }
}
