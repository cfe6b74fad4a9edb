using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;
using Daldalio.Adaxes.Directory.Connectors.Azure;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Represents the managed domain. Allows to manage managed domain.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class AdmManagedDomainPipelined : AdmContainerPipelined, IAdmManagedDomain, IAdmAzureManagedDomain, IAdmManagedDomainExchangeOps
																				 , IAdmManagedDomainLyncOps, IManagedDomain
	{
        #region Initialization
        /// <summary>
        /// Initializes a new instance of the <see cref="AdmManagedDomainPipelined"/> class.
        /// </summary>
        /// <param name="nonPipelinedObject">Basic <see cref="AdmManagedDomain"/> instance.</param>
        public AdmManagedDomainPipelined(AdmManagedDomain nonPipelinedObject)
            : base(nonPipelinedObject)
        { }
        #endregion

        #region IManagedDomain
        /// <summary>
        /// Gets or sets type of the domain.
        /// </summary>
        /// <value>Type of the domain.</value>
        public DirectoryType DomainType
        {
            // The domain type is read and written through the helper rather than the wrapped
            // object, so both wrappers share one implementation.
            get { return AdmManagedDomainHelper.GetDomainType(this); }
            set { AdmManagedDomainHelper.SetDomainType(this, value); }
        }

        /// <summary>
        /// Gets or sets a display name.
        /// </summary>
        /// <value>Display name.</value>
        /// <remarks>
        /// <para>
        /// This attribute is specific for <c>managed domain</c> domain type only.
        /// </para>
        /// </remarks>
        public string DisplayName
        {
            get { return AdmManagedDomainHelper.GetDisplayName(this); }
            set { AdmManagedDomainHelper.SetDisplayName(this, value); }
        }

        /// <summary>
        /// Gets status of managed domain.
        /// </summary>
        /// <value>Status of managed domain.</value>
        public ADM_MANAGEDDOMAINSTATUS_ENUM Status
        {
            // The raw attribute value is cast straight to the enum; a value outside its defined
            // members passes through unchecked.
            get { return (ADM_MANAGEDDOMAINSTATUS_ENUM)Get("adm-ManagedDomainStatus"); }
        }

        /// <summary>
        /// Gets logon name.
        /// </summary>
        /// <value>Logon name.</value>
        public string LogonName
        {
            // Logon name, UPN suffixes and default suffix are read from the wrapped object and not
            // through this wrapper's property cache.
            get { return ((AdmManagedDomain)NonPipelinedObject).LogonName; }
        }

        /// <summary>
        /// Gets an array of valid <c>UPN</c> suffixes for the managed domain. 
        /// </summary>
        /// <value>
        /// An array of valid <c>UPN</c> suffixes for the managed domain.
        /// </value>
        public string[] UpnSuffixes
        {
            get { return ((AdmManagedDomain)NonPipelinedObject).UpnSuffixes; }
        }

        /// <summary>
        /// Gets the default UPN suffix for the managed domain.
        /// </summary>
        /// <value>
        /// The default UPN suffix for the managed domain.
        /// </value>
        public string DefaultUpnSuffix
        {
            get { return ((AdmManagedDomain)NonPipelinedObject).DefaultUpnSuffix; }
        }

        /// <summary>
        /// Gets or sets the <see cref="ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM"/> value.
        /// </summary>
        /// <value>A value of <see cref="ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM"/> type.</value>
        /// <remarks>
        /// <para>
        /// This attribute is specific for <c>microsoft exchange</c> domain type only.
        /// </para>
        /// </remarks>
        public ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM SslUsage
        {
            get { return AdmManagedDomainHelper.GetSslUsage(this); }
            set { AdmManagedDomainHelper.SetSslUsage(this, value); }
        }

        /// <summary>
        /// Registers domain as managed one.
        /// </summary>
        /// <param name="principalArg">Service account logon name.</param>
        /// <param name="passwordArg">Service account password.</param>
        public void Register(string principalArg, string passwordArg)
        {
            // check null principal and password
            // they can be just empty string
            if (principalArg == null)
            {
                // A null principal is stored as an empty string, so the credential below is never
                // built with a null logon name.
                principalArg = string.Empty;
            }
            if (passwordArg == null)
            {
                // Same rule for the password: null becomes empty, and an empty password is passed
                // on rather than rejected.
                passwordArg = string.Empty;
            }

            // create credential
            OnPremiseDomainCredential credential = new OnPremiseDomainCredential(principalArg, passwordArg, null);
            // create connection info
            OnPremiseDomainConnectionInfo connectionInfo = new OnPremiseDomainConnectionInfo(
                AdmManagedDomainHelper.GetDomainName(this), credential);
            // save to db
            AdmManagedDomainHelper.RegisterDomain(this, connectionInfo);
        }

        /// <summary>
        /// Unregisters domain as managed one.
        /// </summary>
        public void Unregister()
        {
            // Putting null for both attributes clears the stored service account credential for
            // the domain.
            Put("userPrincipalName", null);
            Put("unicodePwd", null);
            // SetInfoEx commits only these two attributes, so other pending changes on this object
            // are not written by this call.
            SetInfoEx(new string[] { "userPrincipalName", "unicodePwd" });
        }

        /// <summary>
        /// Validates specified service account.
        /// </summary>
        /// <param name="usernameArg">Service account logon name.</param>
        /// <param name="passwordArg">Service account password.</param>
        public void ValidateServiceAccount(string usernameArg, string passwordArg)
        {
            ((IAdmManagedDomain)NonPipelinedObject).ValidateServiceAccount(usernameArg, passwordArg);
        }
        #endregion

        #region IAdmAzureManagedDomain Members

        /// <summary>
        /// Gets the tenant ID.
        /// </summary>
        /// <value>The tenant ID.</value>
        public Guid TenantId
        {
            get { return AdmManagedDomainHelper.GetTenantId(this); }
        }

        /// <summary>
        /// Gets the tenant name.
        /// </summary>
        /// <value>The tenant name.</value>
        public string TenantName
        {
            get { return AdmManagedDomainHelper.GetTenantName(this); }
        }

        /// <summary>
        /// Gets the national Azure cloud the domain belongs to.
        /// </summary>
        /// <value>
        /// One of the <see cref="AzureNationalCloud"/> values.
        /// </value>
        public AzureNationalCloud NationalCloud
        {
            get { return AdmManagedDomainHelper.GetNationalCloud(this); }
        }

        /// <summary>
        /// Gets or sets name of host (FQDN or IP address) where Synchronization Service is running.
        /// </summary>
        public string SyncOwnerServiceDnsHostName
        {
            get { return AdmManagedDomainHelper.GetSyncOwnerServiceDnsHostName(this); }
            set
            {
                // An empty or null host name is rejected here, before the helper is reached, so
                // the stored value is never cleared through this setter.
                ExceptionHelper.ThrowIfNullOrEmpty(value, "value");
                AdmManagedDomainHelper.SetSyncOwnerServiceDnsHostName(this, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Synchronization Service should always remain the
        /// owner of selected cloud domain.
        /// </summary>
        public bool SyncOwnerServicePermanent
        {
            get { return AdmManagedDomainHelper.GetSyncOwnerServicePermanent(this); }
            set { AdmManagedDomainHelper.SetSyncOwnerServicePermanent(this, value); }
        }

        /// <summary>
        /// Gets or sets time interval between sync data requests in seconds.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This property is synced with corresponding <i>Data request interval</i> setting in EAC -> Azure Active Directory
        /// Synchronization Settings -> Advanced Settings.
        /// </para>
        /// </remarks>
        public int SyncDataIntervalSec
        {
            get { return AdmManagedDomainHelper.GetSyncDataIntervalSec(this); }
            set { AdmManagedDomainHelper.SetSyncDataIntervalSec(this, value); }
        }

        /// <summary>
        /// Gets or sets object management settings for local domains. 
        /// </summary>
        public IAdmDomainSyncedObjectManagementOptions SyncedObjectManagementOptions
        {
            get { return AdmManagedDomainHelper.GetSyncedObjectManagement(this); }
            set { AdmManagedDomainHelper.SetSyncedObjectManagement(this, value); }
        }

        /// <summary>
        /// Gets timestamp of the last sync.
        /// </summary>
        public IADsLargeInteger LastSyncTime
        {
            get { return AdmManagedDomainHelper.GetLastSyncTime(this); }
        }

        /// <summary>
        /// Gets timestamp of the last sync which resulted in updates to synced directory.
        /// </summary>
        public IADsLargeInteger LastSyncUpdateTime
        {
            get { return AdmManagedDomainHelper.GetLastSyncUpdateTime(this); }
        }

        /// <summary>
        /// Validates specified Azure service account.
        /// </summary>
        /// <param name="tenantIdArg">Tenant ID.</param>
        /// <param name="applicationIdArg">Application ID.</param>
        /// <param name="secretArg">Secret associated with the application.</param>
        /// <param name="nationCloudArg">National cloud.</param>
        public void ValidateServiceAccount(string tenantIdArg, string applicationIdArg, string secretArg
            , AzureNationalCloud nationCloudArg)
        {
            ((IAdmAzureManagedDomain)NonPipelinedObject).ValidateServiceAccount(tenantIdArg, applicationIdArg, secretArg
                , nationCloudArg);
        }

        /// <summary>
        /// Verifies new settings and registers domain with new settings as managed one.
        /// </summary>
        /// <param name="tenantIdArg">Tenant ID.</param>
        /// <param name="applicationIdArg">Application ID.</param>
        /// <param name="secretArg">Secret associated with the application.</param>
        /// <param name="nationCloudArg">National cloud.</param>
        public void Register(string tenantIdArg, string applicationIdArg, string secretArg, AzureNationalCloud nationCloudArg)
        {
            // create credential
            AzureAppDomainCredential credential = AdmManagedDomainHelper.ValidateAndCreateAzureDomainCredential(tenantIdArg, applicationIdArg, secretArg);
            // create connection info
            AzureADDomainConnectionInfo connectionInfo = new AzureADDomainConnectionInfo(nationCloudArg, credential);
            // save to db
            AdmManagedDomainHelper.RegisterDomain(this, connectionInfo);
        }

        #endregion

        #region IAdmManagedDomainExchangeOps
        /// <summary>
        /// Gets the default location for Exchange objects specified in the <paramref name="nameArg"/> parameter.
        /// </summary>
        /// <param name="nameArg">Name of the default location. 
        /// Use the <see cref="Constants.DefaultLocation..ctor"/> to specify predefined names.</param>
        /// <returns>Adaxes path or null if default location is not set.</returns>
        public string GetDefaultLocation(string nameArg)
        {
            // Only the name is checked here; a null result from the helper means the location is
            // not set.
            ExceptionHelper.ThrowIfNullOrEmpty(nameArg, "nameArg");
            return AdmManagedDomainHelper.GetDefaultLocation(this, nameArg);
        }

        /// <summary>
        /// Sets the default location for Exchange objects.
        /// </summary>
        /// <param name="nameArg">Name of the default location. 
        /// Use the <see cref="Constants.DefaultLocation..ctor"/> to specify predefined names.</param>
        /// <param name="valueArg">Adaxes path to container new items to be created within.</param>
        public void SetDefaultLocation(string nameArg, string valueArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(nameArg, "nameArg");
            // A location cannot be cleared through this method because an empty or null value
            // throws.
            ExceptionHelper.ThrowIfNullOrEmpty(valueArg, "valueArg");

            AdmManagedDomainHelper.SetDefaultLocation(this, nameArg, valueArg);
        }

        /// <summary>
        /// Gets list of available Exchange Servers in domain.
        /// </summary>
        /// <returns>List of available Exchange Servers.</returns>
        public IAdmObjects FindAvailableExchangeServers()
        {
            return AdmExchangeHelper.GetAvailableExchangeServersInDomain(this);
        }

        /// <summary>
        /// Gets list of available Administrative Groups in domain.
        /// </summary>
        /// <returns>List of available Administrative Groups.</returns>
        /// <remarks>
        /// <para>
        /// This method throws an exception if none of the available Exchange Servers
        /// are Exchange 2003.
        /// </para>
        /// </remarks>
        public IAdmObjects FindAvailableAdministrativeGroups()
        {
            return AdmExchangeHelper.GetAvailableAdminGroupsInDomain(this);
        }

        /// <summary>
        /// Validates X400 address.
        /// </summary>
        /// <param name="x400Address">X400 address.</param>
        /// <exception cref="Daldalio.Adaxes.Adsi.Exceptions.ValidationException"><paramref name="x400Address"/> is invalid.</exception>
        public void ValidateX400Address(string x400Address)
        {
            AdmExchangeHelper.ValidateX400Address(x400Address);
        }
        #endregion

        #region IAdmManagedDomainLyncOps
        /// <summary>
        /// Gets a list of available Lync pools in BDC or Edge Server domain.
        /// </summary>
        /// <returns>List of available Lync pool objects.</returns>
        /// <remarks>
        /// <para>
        /// This method is not applicable for Lync domain of <c>Group Pool</c> type. Use this method only to get pool objects to manage Edge Pool.
        /// </para>
        /// </remarks>
        public IAdmLyncPoolInfo[] FindAvailableLyncPools()
        {
            return AdmLyncHelper.FindAvailableLyncPools(this);
        }

        /// <summary>
        /// Gets a list of available Lync policies by policy type from Lync BDC server of specified pool in current domain.
        /// </summary>
        /// <param name="poolFqdnArg">The FQDN of a pool used to get policies from.</param>
        /// <param name="typeArg">Lync policy type to retrieve policies for.</param>
        /// <returns>List of available Lync policy names.</returns>
        public string[] GetAvailableLyncPolicies(string poolFqdnArg, ADM_LYNCPOLICY_ENUM typeArg)
        {
            return ((IAdmManagedDomainLyncOps)NonPipelinedObject).GetAvailableLyncPolicies(poolFqdnArg, typeArg);
        }

        #endregion

        #region IManagedDomain Members

        /// <summary>
        /// Verifies the specified on-premise credential against domain.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns>
        /// Result of the verification.
        /// </returns>
        IVerifyCredentialResult IManagedDomain.VerifyOnPremiseCredential(string username, string password)
        {
            return ((IManagedDomain)NonPipelinedObject).VerifyOnPremiseCredential(username, password);
        }

        /// <summary>
        /// Verifies the specified Entra ID credential to the Entra ID domain.
        /// </summary>
        /// <param name="tenantId">The Tenant id of the Entra ID tenant.</param>
        /// <param name="appId">The Application id registered in the Entra ID tenant.</param>
        /// <param name="secret">The secret of the registered application in the Entra ID tenant.</param>
        /// <param name="cloud">The National cloud of the tenant.</param>
        /// <returns>
        /// Result of verification.
        /// </returns>
        IVerifyCredentialResult IManagedDomain.VerifyEntraCredential(
            string tenantId,
            string appId,
            string secret,
            AzureNationalCloud cloud)
        {
            return ((IManagedDomain)NonPipelinedObject).VerifyEntraCredential(tenantId, appId, secret, cloud);
        }
        #endregion

        #region Properties
        /// <inheritdoc/>
        internal override bool IsEntryEssential(AdsPropertyEntry entry, AdsPropertyEntry entryFromDirectory, int? mask)
        {
            if (entry == null)
            {
                throw new ArgumentNullException(nameof(entry));
            }

            // The UPN entry is always treated as essential, whatever the mask or the directory
            // value, because it carries the registration credential that Unregister clears; the
            // comparison ignores case.
            if (StringComparer.OrdinalIgnoreCase.Equals("userPrincipalName", entry.Name))
            {
                return true;
            }

            // Every other entry falls back to the base rule.
            return base.IsEntryEssential(entry, entryFromDirectory, mask);
        }
        #endregion
    }
}
