/*
 * Provides one COM-visible, remotable object that answers configuration, Exchange, multifactor
 * authentication and rule-based group queries. The four interface properties and the static
 * Instance all return the same static instance, so callers reach every query set through a single
 * object. Most methods check their arguments and hand off to static query helpers, while TOTP
 * discovery and the M365 MFA check gather their results here. The object also holds two change
 * trackers: the custom commands tracker is created on first request under a lock, and the roles
 * tracker is created along with the instance. Returning a null lifetime lease keeps the remoted
 * instance alive, and the empty Ping methods let clients confirm it still responds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.RuleBasedGroups;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CustomCommands;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.PasswordSelfService;
using Daldalio.Adaxes.PropertyPatterns;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting;

namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// Implements several query interfaces on one class so that each interface property can return
	/// the same singleton.
	/// </summary>
	[ComVisible(true)]
    public class QueriesObjectsFactory : MarshalByRefObjectBase, IAdmConfigurationQueries3, IAdmExchangeQueries2, IAdmMultifactorAuthenticationQueries2, IAdmRuleBasedGroupQueries, IQueriesObjectsFactory
    {
        /// <summary>
        /// Stays null until the CustomCommandsChangesTracker getter first runs, then holds the same
        /// tracker for all later callers.
        /// </summary>
        private IAdmDirectoryChangesTracker customCommandsChangesTracker;

        /// <summary>
        /// A null lease means .NET remoting never expires this object, so the singleton stays
        /// reachable for the life of the process.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Passes null as the second argument and wraps the helper's result as an
        /// IAdmCustomCommandInfo array object for COM callers.
        /// </summary>
        public object GetCustomCommandsInfo(bool onlyEnabledCommands)
        {
            return AdsiConvert.ToObject<IAdmCustomCommandInfo>(
                CustomCommandQueries.GetCommandsInfo(onlyEnabledCommands, (string)null));
        }

        /// <summary>
        /// Inputs that are not IAdmObject, null included since the type test fails on null, get an
        /// empty array instead of an error.
        /// </summary>
        public object GetEffectivePropertyPatterns(IAdmTop targetObjectArg)
        {
            if (!(targetObjectArg is IAdmObject co))
            {
                return Array.Empty<IAdmPropertyPatternInfo>();
            }
        
            return PropertyPatternsQueries.GetEffectivePropertyPatternsInfo(co);
        }
        
        /// <summary>
        /// Parses each path into an AdsPath before the query. A null array throws, while an empty
        /// array is passed through as an empty AdsPath array.
        /// </summary>
        public object GetEffectivePropertyPatternsEx(string[] targetObjectPathsArg)
        {
            if (targetObjectPathsArg == null)
                throw new ArgumentNullException("targetObjectPathsArg");
        
            var adsArr = new AdsPath[targetObjectPathsArg.Length];
            for (int i = 0; i < targetObjectPathsArg.Length; i++)
                adsArr[i] = new AdsPath(targetObjectPathsArg[i]);
        
            return PropertyPatternsQueries.GetEffectivePropertyPatternsInfo(adsArr);
        }

        /// <summary>
        /// Uses double-checked locking: the outer null test skips the lock once the tracker exists,
        /// and the inner test stops two threads that both saw null from creating two trackers.
        /// </summary>
        public IAdmDirectoryChangesTracker CustomCommandsChangesTracker
        {
            get
            {
                if (customCommandsChangesTracker == null)
                {
                    lock (customCommandsChangesTrackerSyncRoot)
                    {
                        if (customCommandsChangesTracker == null)
                        {
                            var tracker = CustomCommandQueries.CreateCommandChangesTracker();
                            // The barrier ensures the tracker is fully built before its reference
                            // is published to threads that read the field without the lock.
                            Thread.MemoryBarrier();
                            customCommandsChangesTracker = tracker;
                        }
                    }
                }
                return customCommandsChangesTracker;
            }
        }

        /// <summary>
        /// Reports whether any web interface settings object exists under the WebUISetting
        /// container.
        /// </summary>
        public bool WebInterfaceSpecified()
        {
            try
            {
                // Asks for "1.1" as the only attribute, which in LDAP means no attributes. The
                // size limit of 1 is enough because only existence matters.
                var results = DirectorySearcherBuilder
                    .Default(BackendInfo.GetContainerPath("WebUISetting"))
                    .Criteria(new Directory.Criteria.Criteria().AddType("adm-WebUISettings"))
                    .AddPropertiesToLoad("1.1")
                    .SizeLimit(1)
                    .Build();

                // Returns on the first result, so the loop body runs at most once.
                foreach (var _ in results)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // Any search failure is reported as no web interface rather than an error.
                return false;
            }
        }

        /// <summary>
        /// Lock object for creating the custom commands tracker.
        /// </summary>
        private readonly object customCommandsChangesTrackerSyncRoot = new object();
        /// <summary>
        /// Created together with the instance, so SecurityRolesChangesTracker needs no locking.
        /// </summary>
        private RolesChangesTracker rolesChangesTracker = new RolesChangesTracker();

        public IAdmDirectoryChangesTracker SecurityRolesChangesTracker
        {
            get { return this.rolesChangesTracker; }
        }

        /// <summary>
        /// Rejects a null target before calling the Exchange helper. The helper's result is then
        /// passed through AdsiHelper.GetPipelined.
        /// </summary>
        public IAdmExchangeStorageDatabase GetNextMailboxStorageDatabase(
            ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM selectionTypeArg, 
            object allowedMailboxStorageDatabasesArg, 
            IAdmTop targetObjArg)
        {
            if (targetObjArg == null)
                throw new ArgumentNullException("targetObjArg");
            return AdsiHelper.GetPipelined(Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetNextMailboxStorageDatabase(selectionTypeArg, allowedMailboxStorageDatabasesArg, targetObjArg), true);
        }

        /// <summary>
        /// Both the target object and the chosen database are required, and the call is handed to
        /// ExchangeQueries unchanged.
        /// </summary>
        public void NotifyMailBoxStorageDataBaseIsUsed(ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM selectionTypeArg, object allowedMailboxStorageDatabasesArg, IAdmTop targetObjArg, IAdmExchangeStorageDatabase storageDatabaseArg)
        {
            if (targetObjArg == null)
                throw new ArgumentNullException("targetObjArg");
            if (storageDatabaseArg == null)
                throw new ArgumentNullException("storageDatabaseArg");

            Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.NotifyMailBoxStorageDataBaseIsUsed(selectionTypeArg, allowedMailboxStorageDatabasesArg, targetObjArg, storageDatabaseArg);
        }

        /// <summary>
        /// This and the following Exchange lookups forward their arguments unchanged and do no null
        /// checks of their own.
        /// </summary>
        public IAdmObjectReference[] GetExchangeUMDialPlans(string[] recipientPathsArg)
        {
            return Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetExchangeUMDialPlans(recipientPathsArg);
        }

        public IAdmObjectReference[] GetExpansionServers(string[] groupPathsArg)
        {
            return Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetExpansionServers(groupPathsArg);
        }

        public IAdmObjectReference[] GetManagedFolderMailboxPolicies(string[] recipientPathsArg)
        {
            return Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetManagedFolderMailboxPolicies(recipientPathsArg);
        }

        public IAdmObjectReference[] GetSharingPolicies(string[] recipientPathsArg)
        {
            return Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetSharingPolicies(recipientPathsArg);
        }

        public IAdmObjectReference[] GetOwaMailboxPolicies(string[] recipientPathsArg)
        {
            return Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetOwaMailboxPolicies(recipientPathsArg);
        }

        public IAdmObjectReference[] GetMobileDevicesMailboxPolicies(string[] recipientPathsArg)
        {
            return Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetMobileDevicesMailboxPolicies(recipientPathsArg);
        }

        public IAdmObjectReference[] GetUMMailboxPolicy(string[] recipientPathsArg, bool filterPoliciesByDialPlanArg)
        {
            return Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetUMMailboxPolicies(recipientPathsArg, filterPoliciesByDialPlanArg);
        }

        public IAdmObjectReference[] GetRoleAssignmentPolicies(string[] recipientPathsArg)
        {
            return Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetRoleAssignmentPolicies(recipientPathsArg);
        }

        public IAdmObjectReference[] GetAddressBookPolicies(string[] recipientPathsArg)
        {
            return Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetAddressBookPolicies(recipientPathsArg);
        }

        public IAdmObjectReference[] GetRetentionPolicies(string[] recipientPathsArg)
        {
            return Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetRetentionPolicies(recipientPathsArg);
        }

        public ADM_EXCHANGE_VERSION[] GetExchangeServerVersions(string[] recipientPathsArg, bool returnRecipientVersionsOnlyArg)
        {
            return Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetExchangeServerVersions(recipientPathsArg, returnRecipientVersionsOnlyArg);
        }

        /// <summary>
        /// Rejects a null or empty domain name before the Exchange query.
        /// </summary>
        public string[] GetRelatedDomainsForMasterAccount(string masterAccountDomainArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(masterAccountDomainArg, "masterAccountDomainArg");
            return Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetRelatedDomainsForMasterAccount(masterAccountDomainArg);
        }

        /// <summary>
        /// Rejects a null or empty id. objType is forwarded without a check.
        /// </summary>
        public IAdmObjectReference GetConfigurationObject(string id, ExchangeConfigurationObjectReferenceType objType)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
            return Daldalio.Adaxes.Adsi.Exchange.ExchangeQueries.GetConfigurationObject(id, objType);
        }

        /// <summary>
        /// Empty on purpose, since a call that returns shows the remote object is alive.
        /// </summary>
        public void PingIAdmExchangeQueries2()
        {
        }

        /// <summary>
        /// Gathers the distinct TOTP applications in use from three sources: the common sign-in
        /// settings, each web interface that has its own sign-in settings, and enabled password
        /// self-service policies. The HashSet removes duplicates, so two configurations that use
        /// the same application give one entry.
        /// </summary>
        public ADM_TOTPENROLLMENTAPPLICATION_ENUM[] GetTotpApplications()
        {
            var applications = new HashSet<ADM_TOTPENROLLMENTAPPLICATION_ENUM>();

            var configContainer = WebUIConfigurationHelper.GetConfigurationContainer();

            var commonSignIn = configContainer.GetCommonSignInConfig();

            // The common sign-in config can be missing, in which case only the other sources
            // count.
            if (commonSignIn != null)
            {
                try
                {
                    var signInSettings = WebInterfaceCommonConfigHelper.GetSignInAutoLogon(commonSignIn as IAdmObject);
                    var totpSettings = signInSettings.TotpSettings;

                    if (totpSettings != null && totpSettings.Enabled)
                    {
                        applications.Add(signInSettings.TotpSettings.TotpApplication);
                    }
                }
                catch (Exception) // skip settings not accessible to the current user
                {
                }
            }

            var configs = configContainer.GetAllWebInterfaceConfigs();

            if (!configs.IsNullOrEmpty())
            {
                foreach (var webInterfaceConfig in configs)
                {
                    try
                    {
                        // Interfaces that follow the common sign-in settings are skipped because
                        // those settings were counted above.
                        if (WebInterfaceConfigHelper.GetUseCommonSignInSettings(webInterfaceConfig as IAdmObject))
                        {
                            continue;
                        }

                        var signInSettings = WebInterfaceCommonConfigHelper.GetSignInAutoLogon(webInterfaceConfig as IAdmObject);
                        var totpSettings = signInSettings.TotpSettings;

                        if (totpSettings != null && totpSettings.Enabled)
                        {
                            applications.Add(signInSettings.TotpSettings.TotpApplication);
                        }
                    }
                    catch (Exception) // skip settings not accessible to the current user
                    {
                    }
                }
            }

            // Unlike the sign-in sources, errors here are not caught. A policy counts only when it
            // is enabled and has TOTP verification info.
            foreach (var policy in PasswordSelfServicePolicyCollection.Create())
            {
                if (policy.Enabled && policy.TotpVerificationInfo != null)
                {
                    applications.Add(policy.TotpVerificationInfo.TotpApplication);
                }
            }

            return applications.ToArray();
        }

        public void PingIAdmMultifactorAuthenticationQueries()
        {
        }

        /// <summary>
        /// Returns true as soon as any Azure AD managed domain is operating or any cached M365
        /// tenant has a non-empty associated objects scope. It returns false only when neither
        /// holds.
        /// </summary>
        public bool IsMfaResetForM365Applicable()
        {
            foreach (var domain in ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD))
            {
                //at least one active domain should be enough to enable this scope
                if (domain.Status.IsOperating)
                {
                    return true;
                }
			}

            // Reached only when no Azure AD domain is operating. The tenants come from the tenant
            // manager's cache.
            var tenants = M365TenantManager.Instance.Cache.GetTenants();
            foreach (var tenant in tenants)
            {
                if (!tenant.AssociatedObjectsScope.IsEmpty)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>Gets configuration query interface.</summary>
        public IAdmConfigurationQueries ConfigurationQueries
        {
            get { return instance; }
        }

        /// <summary>Gets Exchange query interface.</summary>
        public IAdmExchangeQueries ExchangeQueries
        {
            get { return instance; }
        }

        /// <summary>
        /// Like the other query properties, returns the singleton seen through one of its
        /// interfaces, so every view shares the same state.
        /// </summary>
        public IAdmMultifactorAuthenticationQueries MultifactorAuthenticationQueries
        {
            get { return instance; }
        }

        /// <summary>Gets rule-based group query interface.</summary>
        public IAdmRuleBasedGroupQueries RuleBasedGroupQueries
        {
            get { return instance; }
        }

        /// <summary>
        /// Gets the GUIDs of all registered rule-based groups.
        /// </summary>
        public Guid[] GetRuleBasedGroups()
        {
            // Forwards directly to RuleBasedGroupHelper with no filtering.
            return RuleBasedGroupHelper.GetRuleBasedGroupGuids();
        }

        /// <summary>
        /// Pings the object to check it is alive.
        /// </summary>
        public void PingIAdmRuleBasedGroupQueries()
        {
        }

		/// <summary>
		/// Gets the singleton instance of this class.
		/// </summary>
		public static QueriesObjectsFactory Instance
		{
			// The static field is set when the type initializes, so every caller and every
			// interface property gets the same object.
			get { return instance; }
		}

		/// <summary>
		/// Holds the singleton instance of this class.
		/// </summary>
		static QueriesObjectsFactory instance = new QueriesObjectsFactory();
	}
}
