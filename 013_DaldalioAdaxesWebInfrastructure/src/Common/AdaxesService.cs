/*
 * Wraps one management service object behind the web-layer service interface and passes most calls
 * straight to the wrapped adaptee. Where a member exists only on a newer interface
 * (IAdmService2/4/5/6, IAdmServiceBackend2), the adaptee is cast to that interface first.
 * Object-opening calls trace their start and outcome through the context logger. Feature objects
 * are fetched by id through GetServiceObject, which turns unavailability into a
 * ServiceNotSupportFeatureException for this host. The managed-domain list lives in a nested cache
 * that asks the service for its last known USN at most once per CacheValidTimeout and re-reads the
 * domains only when that USN has changed.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Autofac.Features.AttributeFilters;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Strings = Daldalio.Adaxes.Web.Infrastructure.Resources.Strings;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.AccessControl.Auth;
using Task = System.Threading.Tasks.Task;
using IAdaxesService = Daldalio.Adaxes.Web.Core.Common.IAdaxesService;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
    [ServiceRegistration]
    public class AdaxesService : BaseAdsiAdapter<IAdmService>, IAdaxesService
    {
        /// <summary>
        /// Minimum age of the last check before ManagedDomainCache asks the service again; within
        /// this window the cached list is returned without any service call.
        /// </summary>
        internal static readonly TimeSpan CacheValidTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Built in the constructor with this instance as owner, so the cache can reach Adaptee,
        /// Context, currentDateTime and GetServiceObject.
        /// </summary>
        private readonly ManagedDomainCache managedDomains;
        /// <summary>
        /// Clock the managed-domain cache reads to stamp its checks and measure their age.
        /// </summary>
        private readonly ICurrentDateTime currentDateTime;

        public AdaxesService(
            IAdmService adaptee,
            AdsiAdapterContext context,
            ICurrentDateTime currentDateTime
            )
            : base(adaptee, context)
        {
            // Checked before the cache is created because the cache reads this clock on every
            // access.
            this.currentDateTime = currentDateTime ?? throw new ArgumentNullException(nameof(currentDateTime));
            this.managedDomains = new ManagedDomainCache(this);
        }

        public string DnsHostName
        {
            get { return this.Adaptee.DnsHostName; }
        }

        public Guid Id
        {
            // The instance id is parsed as a GUID string, so a value that is not in GUID format
            // throws FormatException; an adaptee without IAdmService5 throws InvalidCastException.
            get { return new Guid(((IAdmService5)Adaptee).InstanceId); }
        }

        public IAdmServiceContext ServiceContext
        {
            get { return (IAdmServiceContext)Adaptee; }
        }

        public bool Configured
        {
            get { return ((IAdmService6)Adaptee).Configured; }
        }

        /// <summary>
        /// Traces entry and exit, and on failure traces the exception and rethrows it unchanged,
        /// without NormalizeException.
        /// </summary>
        public void EnsureAvailable()
        {
            this.Context.Logger.Trace(LogStrings.EnterMethodTemplate, "AdaxesService.EnsureAvailable");
            try
            {
                Adaptee.EnsureAvailable();
                this.Context.Logger.Trace(LogStrings.ExitMethodTemplate, "AdaxesService.EnsureAvailable");
            }
            catch (Exception ex)
            {
                this.Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "AdaxesService.EnsureAvailable", ex);
                throw;
            }
        }

        /// <summary>
        /// The service first checks compatibility itself, then its version string is parsed and
        /// compared. For example, a service reporting "3.14" with a minimum of 3.15 gets a
        /// version-incompatible exception whose message contains 3.15.
        /// </summary>
        public void EnsureVersion(Version minRequiredVersion)
        {
            Adaptee.EnsureVersionsCompatible();
            if (new Version(Adaptee.Version) < minRequiredVersion)
            {
                throw Daldalio.Adaxes.Adsi.Exceptions.ServiceUnavailableException.CreateVersionIncompatibleException(
                    string.Format(CultureInfo.CurrentCulture, Strings.ErrorServiceVersionTemplate, minRequiredVersion));
            }
        }

        public string BackendServer
        {
            // Joins the backend host name and port with a colon, e.g. name:389; the port is
            // formatted with the invariant culture so it never gets group separators.
            get { return this.Adaptee.Backend.DnsHostName + ":" + this.Adaptee.Backend.PortNumber.ToString(CultureInfo.InvariantCulture); }
        }

        public int BackendPort
        {
            get { return this.Adaptee.Backend.PortNumber; }
        }

        public IAdmServiceSchema Schema
        {
            get { return this.Adaptee.Schema; }
        }

        /// <summary>
        /// A new alias provider is created on every call, so the aliases are read from the service
        /// each time.
        /// </summary>
        public IAdmAttributeAlias[] GetAttributeAliases()
        {
            var aliasProvider = new AdmAttributeAliasProvider();
            return aliasProvider.GetAliases(Adaptee);
        }

        public IReadOnlyList<ManagedDomainInfo> ManagedDomains
        {
            // May call the service (a USN query and possibly a full domain read) when the cached
            // list is older than CacheValidTimeout.
            get { return managedDomains.GetValue(); }
        }

        public Version Version
        {
            get { return new Version(Adaptee.Version); }
        }

        public string SiteName
        {
            get { return Adaptee.SiteName; }
        }

        public Guid ConfigurationSetId
        {
            get { return new Guid(Adaptee.ConfigurationSetId); }
        }

        /// <summary>
        /// An ArgumentException from the backend path lookup is reported as an unsupported feature
        /// for this host; any other exception propagates unchanged, and an empty or null alias is
        /// rejected first.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Handle ArgumentException thrown by unit tests")]
        public string GetWellKnowObjectPath(string alias)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(alias, "alias");

            try
            {
                return this.Adaptee.Backend.GetConfigurationContainerPath(alias);
            }
            catch (ArgumentException)
            {
                throw ServiceNotSupportFeatureException.CreateFor(this.DnsHostName);
            }
        }

        /// <summary>
        /// When the backend reports the GUID lookup as unsupported and allowedEmptyGuid is true,
        /// the result is still built with Guid.Empty. The path lookup in the initializer is not
        /// guarded, so its exceptions always propagate.
        /// </summary>
        public ConfigContainerInfo GetWellKnowObjectInfo(string alias, bool allowedEmptyGuid)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(alias, "alias");

            Guid guid = Guid.Empty;
            try
            {
                guid = ((IAdmServiceBackend2)Adaptee.Backend).GetConfigurationContainerGuid(alias);
            }
            catch (ServiceNotSupportFeatureException)
            {
                if (!allowedEmptyGuid)
                {
                    throw;
                }
            }
            return new ConfigContainerInfo
            {
                Alias = alias,
                Path = new AdsPath(Adaptee.Backend.GetConfigurationContainerPath(alias)),
                Guid = guid
            };
        }

        /// <summary>
        /// A null credential binds with null user name and password. The flags start empty and can
        /// only gain ADS_FAST_BIND. Errors are traced and rethrown unchanged.
        /// </summary>
        public IAdmTop OpenObject(string path, System.Net.NetworkCredential credential, bool useFastBind)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            string userName = null;
            string password = null;

            if (credential != null)
            {
                userName = NetworkCredentialHelper.ExtractUserName(credential);
                password = credential.Password;
            }

            ADS_AUTHENTICATION_ENUM auth = 0;
            if (useFastBind)
            {
                auth |= ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND;
            }

            try
            {
                // A null user is logged as the LogStrings.Null placeholder; the password is never
                // logged.
                Context.Logger.Trace(LogStrings.BeginOpenObjectTemplate, path, userName ?? LogStrings.Null);
                var result = (IAdmTop)Adaptee.OpenObject(path, userName, password, (int)auth);
                Context.Logger.Trace(LogStrings.EndOpenObjectSuccess);
                return result;
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.EndOpenObjectErrorTemplate, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// The bind runs synchronously on the caller's thread and a completed task is returned.
        /// Unlike the synchronous overload, it never uses fast bind, and errors are normalized and
        /// thrown directly instead of being placed in a faulted task.
        /// </summary>
        public Task<IAdmTop> OpenObjectAsync(string path, System.Net.NetworkCredential credential)
        {
            ExceptionHelper.ThrowIfNull(path, "path");

            string userName = null;
            string password = null;

            if (credential != null)
            {
                userName = NetworkCredentialHelper.ExtractUserName(credential);
                password = credential.Password;
            }

            Context.Logger.Trace(LogStrings.BeginOpenObjectTemplate, path, userName ?? LogStrings.Null);

            try
            {
                IAdmTop admTop = (IAdmTop)Adaptee.OpenObject(path, userName, password, 0);

                Context.Logger.Trace(LogStrings.EndOpenObjectSuccess);
                return Task.FromResult(admTop);
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.EndOpenObjectErrorTemplate, ex.Message);

                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        /// <summary>
        /// Both arguments are required. The bind goes through IAdmService5.OpenObject2 with the
        /// logon session, and the log shows "Session" in place of a user name.
        /// </summary>
        public IAdmTop OpenObject(string path, IAdmLogonSession logonSession, bool useFastBind)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (logonSession == null)
            {
                throw new ArgumentNullException("logonSession");
            }

            IAdmService5 service = (IAdmService5)Adaptee;
            try
            {
                Context.Logger.Trace(LogStrings.BeginOpenObjectTemplate, path, "Session");
                var result = (IAdmTop)service.OpenObject2(path, logonSession, useFastBind);
                Context.Logger.Trace(LogStrings.EndOpenObjectSuccess);
                return result;
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.EndOpenObjectErrorTemplate, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Same session bind as the synchronous overload but with fast bind off, normalized errors
        /// thrown directly, and a completed task as the result.
        /// </summary>
        public Task<IAdmTop> OpenObjectAsync(string path, IAdmLogonSession logonSession)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (logonSession == null)
            {
                throw new ArgumentNullException("logonSession");
            }

            IAdmService5 service = (IAdmService5)Adaptee;
            Context.Logger.Trace(LogStrings.BeginOpenObjectTemplate, path, "Session");
            try
            {
                IAdmTop admTop = (IAdmTop)service.OpenObject2(path, logonSession, false);
                Context.Logger.Trace(LogStrings.EndOpenObjectSuccess);
                return Task.FromResult(admTop);
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.EndOpenObjectErrorTemplate, ex.Message);

                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        public IAdmConfigurationQueries GetConfigurationQueries()
        {
            return ((IAdmService2)Adaptee).GetConfigurationQueries();
        }

        public IAdmExchangeQueries GetExchangeQueries()
        {
            return ((IAdmService2)Adaptee).GetExchangeQueries();
        }

        /// <summary>
        /// Returns Adaxes Self Password Reset Manager Factory.
        /// </summary>
        public IAdmSelfPasswordResetManagerFactory3 GetSelfPasswordResetManagerFactory()
        {
            // Two casts: the service must implement IAdmService4 and the returned factory must
            // implement IAdmSelfPasswordResetManagerFactory3, otherwise InvalidCastException is
            // thrown.
            return (IAdmSelfPasswordResetManagerFactory3)((IAdmService4)Adaptee).GetSelfPasswordResetManagerFactory();
        }

        public IAdmServiceNoticeBoard GetNoticeBoard()
        {
            return Adaptee.GetNoticeBoard();
        }

        public IAdmMultifactorAuthenticationQueries GetMfaQueries()
        {
            return GetServiceObject<IAdmMultifactorAuthenticationQueries>(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MULTIFACTORAUTHQUERIES, null);
        }

        public Web.Core.Directory.AuthApps.AuthApplication[] GetUsedAuthApps()
        {
            // Casts each TOTP application into the web-layer type, keeping the array length and
            // order; a service without MFA queries fails earlier in GetMfaQueries with
            // ServiceNotSupportFeatureException.
            return Array.ConvertAll(GetMfaQueries().GetTotpApplications(), app => (Web.Core.Directory.AuthApps.AuthApplication)app);
        }

        public IAuthenticationManager GetAuthenticationManager()
        {
            return GetServiceObject<IAuthenticationManager>(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_AUTHPROVIDER, null);
        }

        public IApprovalRequestOps2 GetApprovalRequestOps()
        {
            // The ping runs inside GetServiceObject's try block, so an unreachable approval object
            // fails here as ServiceNotSupportFeatureException rather than on first use.
            return GetServiceObject<IApprovalRequestOps2>(
                ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_APPROVALREQUESTOPS,
                (IApprovalRequestOps2 x) => x.PingIWebUIApprovalRequestOps2()
                );
        }

        public IAdmDirectoryObjectRequirementsFactory GetDirectoryObjectRequirementsFactory()
        {
            return GetServiceObject<IAdmDirectoryObjectRequirementsFactory>(
                ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_DIRECTORYOBJECTREQUIREMENTSFACTORY, null
                );
        }

        public IAttributeFriendlyNamesCache GetAttributeFriendlyNamesCache()
        {
            return GetServiceObject<IAttributeFriendlyNamesCache>(
                ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_ATTRFRIENDLYNAMES, null
                );
        }

        public IEditDirectoryValuesSessionProvider GetEditValuesSessionProvider()
        {
            return GetServiceObject<IEditDirectoryValuesSessionProvider>(
                ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_EDITVALUESSESSIONPROVIDER, null
                );
        }

        public bool WebInterfaceSpecified()
        {
            // The queries object must also implement IAdmConfigurationQueries2, or an
            // InvalidCastException is thrown.
            return ((IAdmConfigurationQueries2)GetConfigurationQueries()).WebInterfaceSpecified();
        }

        public AdaxesServiceStatus GetStatus()
        {
            // The numeric status is cast directly to the enum, so a value the enum does not define
            // passes through unchanged.
            return (AdaxesServiceStatus)Adaptee.Status;
        }

        /// <summary>
        /// Fetches the object by id through IAdmServiceObjectProvider, casts it to T and optionally
        /// pings it. A RemoteObjectUnavailableException or an existing
        /// ServiceNotSupportFeatureException both become a new ServiceNotSupportFeatureException
        /// naming this host's DnsHostName; cast failures and other errors propagate unchanged.
        /// </summary>
        private T GetServiceObject<T>(ADM_SERVICEOBJECTID_ENUM objId, Action<T> pingMethod)
        {
            try
            {
                T serviceObject = (T)((IAdmServiceObjectProvider)Adaptee).GetServiceObject(objId);
                if (pingMethod != null)
                {
                    pingMethod(serviceObject);
                }
                return serviceObject;
            }
            catch (RemoteObjectUnavailableException)
            {
                throw ServiceNotSupportFeatureException.CreateFor(this.DnsHostName);
            }
            catch (ServiceNotSupportFeatureException)
            {
                throw ServiceNotSupportFeatureException.CreateFor(this.DnsHostName);
            }
        }

        /// <summary>
        /// Holds the domain list, the USN it was built from and the time of the last check; every
        /// access goes through GetValue under a lock on the cache itself.
        /// </summary>
        private class ManagedDomainCache
        {
            private readonly AdaxesService owner;
            /// <summary>
            /// Null until the first successful load.
            /// </summary>
            private ReadOnlyCollection<ManagedDomainInfo> value;
            /// <summary>
            /// DateTime.MinValue means never checked, which forces a check on the first call.
            /// </summary>
            private DateTime lastCheckTime;
            /// <summary>
            /// USN the service reported when the current list was built.
            /// </summary>
            private long usn;

            public ManagedDomainCache(AdaxesService owner)
            {
                this.owner = owner;
            }

            public ReadOnlyCollection<ManagedDomainInfo> GetValue()
            {
                // The lock makes the check-and-reload atomic, so concurrent callers do not reload
                // twice or see value and usn out of step.
                lock (this)
                {
                    long newUsn;
                    // Trace: on the first call, lastCheckTime is MinValue and value is null, so
                    // the list loads. Three seconds later the 3 s age is within 5 s and the cached
                    // list is returned. At 8 s the USN is queried: if unchanged, only the
                    // timestamp moves; if changed, the list reloads. If the reload throws, no
                    // field changes and the next call retries.
                    if (ShouldBeChecked && !IsCacheUpToDate(out newUsn))
                    {
                        // The shared display-name cache is cleared before the domains are rebuilt.
                        DomainDisplayNameProvider.ResetCache();
                        var admDomains = ReadManagedDomains();
                        this.value = CreateManagedDomains(admDomains).AsReadOnly();
                        // The USN and timestamp are stored only after the new list is built
                        // successfully.
                        this.usn = newUsn;
                        UpdateLastCheckTime();
                    }
                    return this.value;
                }
            }

            private bool ShouldBeChecked
            {
                get
                {
                    if (lastCheckTime == DateTime.MinValue)
                    {
                        return true;
                    }
                    var diff = owner.currentDateTime.GetNow().Subtract(this.lastCheckTime);
                    // The comparison is strict, so an age of exactly five seconds still counts as
                    // fresh.
                    return diff > CacheValidTimeout;
                }
            }

            private IAdmManagedDomainsOps DomainOps
            {
                get
                {
                    // Fetched anew on every check through GetServiceObject, so an unsupported
                    // service throws ServiceNotSupportFeatureException from this getter.
                    return owner.GetServiceObject<IAdmManagedDomainsOps>(
                        ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MANAGEDDOMAINSOPS, null
                        );
                }
            }

            private bool IsCacheUpToDate(out long newUsn)
            {
                // newUsn is always set, even when false is returned, so GetValue can store it
                // after a reload.
                newUsn = this.DomainOps.GetLastKnownUsnChanged();
                if (this.value == null || this.usn != newUsn)
                {
                    return false;
                }

                // A successful check restamps the time, postponing the next USN query by another
                // CacheValidTimeout.
                UpdateLastCheckTime();
                return true;
            }

            private void UpdateLastCheckTime()
            {
                this.lastCheckTime = owner.currentDateTime.GetNow();
            }

            /// <summary>
            /// Errors from reading the domains are traced and rethrown after NormalizeException.
            /// </summary>
            private IADsCollection ReadManagedDomains()
            {
                this.owner.Context.Logger.Trace(LogStrings.EnterMethodTemplate, "AdaxesService.CreateManagedDomains");
                try
                {
                    var result = owner.Adaptee.GetManagedDomains();

                    this.owner.Context.Logger.Trace(LogStrings.ExitMethodTemplate, "AdaxesService.CreateManagedDomains");
                    return result;
                }
                catch (Exception e)
                {
                    this.owner.Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "AdaxesService.CreateManagedDomains", e);
                    throw owner.Context.AdsiConvert.NormalizeException(e);
                }
            }

            private List<ManagedDomainInfo> CreateManagedDomains(IADsCollection admDomains)
            {
                IAdmServiceContext serviceContext = this.owner.ServiceContext;
                var list = new List<ManagedDomainInfo>();
                // Each collection element is cast to IManagedDomainInfo; an element of another
                // type throws InvalidCastException.
                foreach (IManagedDomainInfo admDomainInfo in admDomains)
                {
                    // A null suffix list becomes an empty array. The array is sorted in place
                    // ignoring case, and OrderBy below makes a second sorted copy with the default
                    // string comparer.
                    var upnSuffixes = admDomainInfo.UpnSuffixes ?? Array.Empty<string>();
                    Array.Sort(upnSuffixes, StringComparer.OrdinalIgnoreCase);

                    // IsRecycleBinEnabled binds to each domain's RootDSE, so every reload costs
                    // one extra bind per domain.
                    var managedDomain = new ManagedDomainInfo
                    {
                        Guid = new Guid(admDomainInfo.Guid),
                        Name = admDomainInfo.Name,
                        DisplayName = GetDomainDisplayName(admDomainInfo, serviceContext),
                        NetbiosName = admDomainInfo.NetbiosName,
                        ForestName = admDomainInfo.Forest,
                        Status = admDomainInfo.DomainStatus,
                        DefaultNamingContext = admDomainInfo.DefaultNamingContext,
                        Mode = (DomainFunctionalLevel)admDomainInfo.Mode,
                        ForestMode = (ForestFunctionalLevel)admDomainInfo.ForestMode,
                        AvailableExchangeOrganizationTypes = (Daldalio.Adaxes.Models.Directory.Exchange.ExchangeOrgTypes)admDomainInfo.AvailableExchangeOrganizationTypes,
                        IsRecycleBinEnabled = IsRecycleBinEnabled(admDomainInfo.Name),
                        DomainType = admDomainInfo.DomainType,
                        DefaultUpnSuffix = admDomainInfo.DefaultUpnSuffix,
                        UpnSuffixes = upnSuffixes.OrderBy(x => x).ToArray(),
                        SyncedDomainNames = admDomainInfo.SyncedDomainNames ?? Array.Empty<string>(),
                        HasAssociatedM365Tenants = admDomainInfo.HasAssociatedM365Tenants
                    };
                    list.Add(managedDomain);
                }
                // Orders the list by CompareManagedDomains.
                list.Sort(CompareManagedDomains);
                return list;
            }

            /// <summary>
            /// Falls back to the plain domain name when the domain has no default naming context.
            /// </summary>
            private static string GetDomainDisplayName(IAdmManagedDomainInfo admDomainInfo, IAdmServiceContext serviceContext)
            {
                if (string.IsNullOrEmpty(admDomainInfo.DefaultNamingContext))
                {
                    return admDomainInfo.Name;
                }
                return DisplayNameBuilder.GetDomainName(admDomainInfo.DefaultNamingContext, serviceContext);
            }

            /// <summary>
            /// Binds to the domain's RootDSE with no credentials and reads adm-RecycleBinEnabled.
            /// Any failure, whether in the bind, a missing attribute or a non-bool value, yields
            /// false instead of failing the whole list.
            /// </summary>
            private bool IsRecycleBinEnabled(string domainName)
            {
                try
                {
                    AdsPath ldapPath = new AdsPath(domainName, "RootDSE");
                    IADs rootDse = (IADs)(IAdmTop)owner.Adaptee.OpenObject(ldapPath.ToString(), null, null, 0);
                    return (bool)rootDse.Get("adm-RecycleBinEnabled");
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Groups domains by forest name, compared ordinally ignoring case, with forestless
            /// domains last; inside a forest, the root domain (Name equals forest name) comes
            /// first. Example: {Forest "alpha", Name "child.alpha"} sorts before {Forest "beta",
            /// Name "beta"} because "alpha" &lt; "beta"; inside "alpha", Name "alpha" precedes
            /// "child.alpha".
            /// </summary>
            private static int CompareManagedDomains(ManagedDomainInfo x, ManagedDomainInfo y)
            {
                string forestX = x.ForestName ?? string.Empty;
                string forestY = y.ForestName ?? string.Empty;
                if (!StringComparer.OrdinalIgnoreCase.Equals(forestX, forestY))
                {
                    if (string.IsNullOrEmpty(forestX))
                        return +1;
                    if (string.IsNullOrEmpty(forestY))
                        return -1;
                    return StringComparer.OrdinalIgnoreCase.Compare(forestX, forestY);
                }
                // Same-named domains compare equal whatever their display names.
                if (StringComparer.OrdinalIgnoreCase.Equals(x.Name, y.Name))
                {
                    return 0;
                }
                if (StringComparer.OrdinalIgnoreCase.Equals(x.Name, forestX))
                {
                    // x is forest root domain, it goes first
                    return -1;
                }
                if (StringComparer.OrdinalIgnoreCase.Equals(y.Name, forestY))
                {
                    // y is forest root domain, it goes first
                    return +1;
                }
                // tricky case, return comparison by two friendly names
                return StringComparer.InvariantCulture.Compare(x.DisplayName, y.DisplayName);
            }
        }
    }
}
