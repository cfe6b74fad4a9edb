using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading.Tasks;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.Core
{
    /// <summary>
    /// Wraps one management service instance; callers get it through IAdaxesServiceProvider, either
    /// the nearest one or one picked by its Id.
    /// </summary>
    public interface IAdaxesService
    {
        /// <summary>
        /// Host name, Id and BackendServer identify the connected service, so a wrapper picked by
        /// Id can be checked against the one it stands for.
        /// </summary>
        string DnsHostName { get; }
        Guid Id { get; }
        string BackendServer { get; }

        IAdmServiceSchema Schema { get; }
        ReadOnlyCollection<ManagedDomain> GetManagedDomains();

        string Version { get; }
        /// <summary>
        /// Call this before work that needs the service to be reachable.
        /// </summary>
        void EnsureAvailable();

        /// <summary>
        /// Callers can compare this counter with a cached value to decide whether
        /// GetAttributeAliases must be called again.
        /// </summary>
        long GetAttributeAliasesUsnChanged();
        IAdmAttributeAlias[] GetAttributeAliases();

        /// <summary>
        /// Same caching rule as for aliases: refetch friendly names only when this counter differs
        /// from the one cached.
        /// </summary>
        long GetAttributeFriendlyNamesUsnChanged();
        /// <summary>
        /// Friendly names depend on the language, so any cache of them must be keyed by language as
        /// well as by the counter.
        /// </summary>
        IAdmAttributeFriendlyNames[] GetAttributeFriendlyNames(string language);

        /// <summary>
        /// The method name is spelled "WellKnow" without the final n; keep that spelling when
        /// calling or implementing it.
        /// </summary>
        string GetWellKnowObjectPath(string alias);

        /// <summary>
        /// The async and sync forms take the same parameters; choose by the caller's context, not
        /// by behaviour.
        /// </summary>
        Task VerifyCredentialsAsync(VerificationCredentialParameters parameters);
        void VerifyCredentials(VerificationCredentialParameters parameters);
        bool IsSelfUnlockEnabledForUser(string username, UsernameParameters usernameParameters);

        /// <summary>
        /// Opens the AD object with the service impersonation.
        /// Use not fast bind only if you need to read or modify the attributes of the object. Otherwise use the fast bind mode.
        /// </summary>
        IAdmTop OpenObject(string path, NetworkCredential credential, bool useFastBind);
        /// <summary>
        /// Opens the AD object with the service impersonation.
        /// </summary>
        Task<IAdmTop> OpenObjectAsync(string path, NetworkCredential credential);

        /// <summary>
        /// One overload resolves from raw credentials and the other from an existing logon session.
        /// </summary>
        IAdmUserInfo ResolveUsername(NetworkCredential credential);
        IAdmUserInfo ResolveUsername(IAdmLogonSession admLogonSession);

        IAdmConfigurationQueries GetConfigurationQueries();
        IAdmExchangeQueries2 GetExchangeQueries();
        IAdmSelfPasswordResetManagerFactory3 GetSelfPasswordResetManagerFactory();
        /// <summary>
        /// The returned session is what the logonSession overloads of OpenObject and
        /// OpenObjectAsync act under.
        /// </summary>
        IAdmLogonSession CreateLogonSession(NetworkCredential credential);
        /// <summary>
        /// Opens the AD object with the logonSession impersonation.
        /// Use not fast bind only if you need to read or modify the attributes of the object. Otherwise use the fast bind mode.
        /// </summary>
        IAdmTop OpenObject(string path, IAdmLogonSession logonSession, bool useFastBind);
        /// <summary>
        /// Opens the AD object with the logonSession impersonation.
        /// </summary>
        Task<IAdmTop> OpenObjectAsync(string path, IAdmLogonSession logonSession);

        IAdmServiceNoticeBoard GetNoticeBoard();
        /// <summary>
        /// The compiler warns on every use; the attribute message names the mechanism to use
        /// instead.
        /// </summary>
        [Obsolete("Use the mechanism of authenticators (ISamlAuthenticator)")]
        ISamlAuthenticationProvider GetLegacySamlAuthenticationProvider();

        /// <summary>
        /// Check this before calling GetMultifactorAuthenticationQueries.
        /// </summary>
        bool IsMultifactorEnabled();

        IAuthenticationManager GetAuthenticationManager();
        IAdmMultifactorAuthenticationQueries GetMultifactorAuthenticationQueries();
    }
}
