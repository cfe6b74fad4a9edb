/*
 * Adapts a remote management service object, held as IAdmService5, into the IAdaxesService
 * operations the web layer calls: reading server properties and schema data, verifying
 * credentials, opening directory objects by path, creating logon sessions and handing out
 * service-side query and manager objects. Most members pass straight through to the service,
 * adding interface casts and trace logging of begin, end and failure, and passwords are never
 * written to the log. Optional server features are fetched through GetRemoteObject, which turns
 * remoting or unsupported-feature failures into a ServiceNotSupportFeatureException naming the
 * server, so callers such as GetAuthenticationManager can fall back. The managed domain list is
 * built on the first GetManagedDomains call and kept for the life of the instance. The
 * asynchronous methods start blocking service calls with delegate BeginInvoke and complete a
 * TaskCompletionSource from the callback.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;
namespace Daldalio.Adaxes.Web.Common.Core
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Net;
    using System.Runtime.Remoting;
    using System.Threading.Tasks;

    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.PasswordSelfService;
    using Daldalio.Adaxes.AccessControl.Auth;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Management;
    using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.Interop.Adsi.Schema;
    using Daldalio.Adaxes.Interop.Adsi.Utils;
    using Daldalio.Adaxes.Management;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Common.AccessControl;
    using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;
    using Daldalio.Adaxes.Web.Common.Resources;
    using Daldalio.Adaxes.Web.Common.Utils;
    using Daldalio.Adaxes.Web.Core.Common;
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// Represents an instance of the Adaxes Service.
    /// </summary>
    public class AdaxesService : IAdaxesService
    {
        /// <summary>
        /// The service proxy every member calls; the constructor casts the supplied IAdmService to
        /// this newer interface once, so later calls need no cast.
        /// </summary>
        private readonly IAdmService5 admService;
        private readonly ILogger logger;
        /// <summary>
        /// Lazily filled cache of managed domains; null until the first successful
        /// GetManagedDomains call and never cleared afterwards.
        /// </summary>
        private ReadOnlyCollection<ManagedDomain> managedDomains;
        /// <summary>
        /// Builds an authentication manager when the server cannot supply one;
        /// GetAuthenticationManager passes this instance to it.
        /// </summary>
        private readonly Func<IAdaxesService, IAuthenticationManager> authenticationManagerLegacyFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdaxesService"/> class.
        /// </summary>
        /// <param name="admService">Adaxes Service instance.</param>
        /// <param name="logger">Logger.</param>
        /// <param name="authenticationManagerLegacyFactory">Legacy factory of authentication manager.</param>
        public AdaxesService(IAdmService admService, ILogger logger, Func<IAdaxesService, IAuthenticationManager> authenticationManagerLegacyFactory)
        {
            // All three dependencies are required; a null argument fails construction at once
            // rather than at first use.
            if (admService == null)
            {
                throw new ArgumentNullException("admService");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (authenticationManagerLegacyFactory == null)
            {
                throw new ArgumentNullException("authenticationManagerLegacyFactory");
            }
            // A service object that does not implement IAdmService5 makes this cast throw
            // InvalidCastException, so the constructor rejects it.
            this.admService = (IAdmService5)admService;
            this.logger = logger;
            this.authenticationManagerLegacyFactory = authenticationManagerLegacyFactory;
        }

        /// <summary>
        /// Gets the DNS name of the Adaxes server host.
        /// </summary>
        public string DnsHostName
        {
            get { return this.admService.DnsHostName; }
        }

        /// <summary>
        /// Gets unique identifier of the current Adaxes service.
        /// </summary>
        public Guid Id
        {
            // A new Guid is built from the service's instance identifier on every read; nothing is
            // cached.
            get { return new Guid(this.admService.InstanceId); }
        }

        /// <summary>
        /// Ensure that Adaxes service is available.
        /// </summary>
        public void EnsureAvailable()
        {
            this.admService.EnsureAvailable();
        }

        /// <summary>
        /// Returns address of Adaxes backend server.
        /// </summary>
        public string BackendServer
        {
            get
            {
                // Joins the backend host name and port with a colon; the port is formatted with
                // the invariant culture so the digits do not depend on the current thread's
                // culture. The Backend property is read twice, once for each part.
                return this.admService.Backend.DnsHostName + ":" + this.admService.Backend.PortNumber.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Get Adaxes schema.
        /// </summary>
        public IAdmServiceSchema Schema
        {
            get
            {
                return this.admService.Schema;
            }
        }

        /// <summary>
        /// Gets date, since attribute aliases were last changed.
        /// </summary>
        /// <returns>Date, since attribute aliases were last changed.</returns>
        public long GetAttributeAliasesUsnChanged()
        {
            // A fresh provider is created per call and the value is fetched from the server each
            // time; nothing here caches aliases.
            var provider = new AdmAttributeAliasProvider();
            // The provider's large-integer value is converted to a 64-bit number so callers can
            // compare it with a value read earlier.
            return AdsLargeInteger.ToInt64(provider.GetUsnChanged(this.admService));
        }

        /// <summary>
        /// Gets attribute's aliases, defined on the Adaxes server.
        /// </summary>
        /// <returns>Attribute's aliases, defined on the Adaxes server.</returns>
        public IAdmAttributeAlias[] GetAttributeAliases()
        {
            var provider = new AdmAttributeAliasProvider();
            return provider.GetAliases(this.admService);
        }

        /// <summary>
        /// Gets date, since attribute friendly names were last changed.
        /// </summary>
        /// <returns>Date, since attribute friendly names were last changed.</returns>
        public long GetAttributeFriendlyNamesUsnChanged()
        {
            var provider = new AdmAttributeFriendlyNamesProvider();
            return AdsLargeInteger.ToInt64(provider.GetUsnChanged(this.admService));
        }

        /// <summary>
        /// Gets attribute's friendly names, defined on the Adaxes server.
        /// </summary>
        /// <param name="language">User language.</param>
        /// <returns>Attribute's friendly names, defined on the Adaxes server.</returns>
        public IAdmAttributeFriendlyNames[] GetAttributeFriendlyNames(string language)
        {
            // The language argument is passed through unchanged; any choice or fallback between
            // languages is left to the provider.
            var provider = new AdmAttributeFriendlyNamesProvider();
            return provider.GetAttributeFriendlyNames(this.admService, language);
        }

        /// <summary>
        /// Retrieve ManagedDomains
        /// </summary>
        /// <returns>ManagedDomains instance</returns>
        public ReadOnlyCollection<ManagedDomain> GetManagedDomains()
        {
            // The first call builds the list from the server; later calls return the same
            // read-only collection even if the server's domains change. If building throws, the
            // field stays null and the next call tries again.
            if (this.managedDomains == null)
            {
                this.managedDomains = this.CreateManagedDomains();
            }
            return this.managedDomains;
        }

        /// <summary>
        /// Gets Adaxes service version.
        /// </summary>
        public string Version
        {
            get
            {
                return this.admService.Version;
            }
        }

        /// <summary>
        /// Gets well-known object's path.
        /// </summary>
        /// <param name="alias">Object alias.</param>
        /// <returns>Object path.</returns>
        public string GetWellKnowObjectPath(string alias)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(alias, "alias");
            // The alias is resolved by the backend, so the result reflects the backend's
            // configuration containers rather than anything held locally.
            return this.admService.Backend.GetConfigurationContainerPath(alias);
        }

        /// <summary>
        /// Starts credential verification without blocking the caller and returns a task that
        /// completes when the service answers. The interface cast and ping run synchronously, so a
        /// failure there is thrown from this method itself rather than stored in the task, while a
        /// failure of the verification faults the task. On success the normalized user name is
        /// written to parameters before the task completes, so code that awaits the task can read
        /// it.
        /// </summary>
        public Task VerifyCredentialsAsync(VerificationCredentialParameters parameters)
        {
            var admUsernameOps = (IAdmUsernameOps4)this.admService.GetUsernameOps();
            admUsernameOps.PingIAdmUsernameOps4();

            var authParams = parameters.AuthenticationParameters;
            var userParams = parameters.UsernameParameters;
            var answerData = parameters.SecurityQuestionParameters;

            this.logger.Trace("Begin credential verification (Username: {0})", authParams.Username);

            var taskCompletion = new TaskCompletionSource<object>();

            // A custom delegate is needed because VerifyCredentialsEx2 has an out parameter, which
            // Func and Action types cannot express; binding it gives access to BeginInvoke and
            // EndInvoke.
            VerifyCredentialDelegate verifyCredentialAction = admUsernameOps.VerifyCredentialsEx2;
            // BeginInvoke's signature includes the out parameter, but no value is placed in it
            // there; the real value is only returned by EndInvoke in the callback.
            string unusedUserName;
            // The callback runs on a pool thread once the call finishes; the trailing null is the
            // unused state object.
            verifyCredentialAction.BeginInvoke(
                authParams.Username, authParams.Password, userParams.DefaultDomain,
                userParams.UsernameProperties, answerData.SecurityAnswerTemplate, answerData.SecurityUserAnswer, out unusedUserName,
                (ar) =>
                {
                    try {
                        string normalizedUserName;
                        // EndInvoke yields the out value and rethrows any exception raised by
                        // VerifyCredentialsEx2, which the catch below turns into a faulted task.
                        verifyCredentialAction.EndInvoke(out normalizedUserName, ar);
                        parameters.NormalizedUsername = normalizedUserName;

                        this.logger.Trace("End credential verification (Success)");

                        // The task is exposed as a plain Task, so the object result carries no
                        // meaning and is set to null.
                        taskCompletion.SetResult(null);
                    } catch (Exception ex) {
                        this.logger.Trace("Credential verification failed (Error: {0})", ex.Message);
                        // Only the exception message is traced; the full exception reaches whoever
                        // awaits the task.
                        taskCompletion.SetException(ex);
                    }
                },
                null);

            return taskCompletion.Task;
        }

        /// <summary>
        /// Blocking counterpart of VerifyCredentialsAsync with the same cast, ping and argument
        /// mapping. Failures are traced with their message and rethrown unchanged, and
        /// NormalizedUsername is set only when verification succeeds.
        /// </summary>
        public void VerifyCredentials(VerificationCredentialParameters parameters)
        {
            var admUsernameOps = (IAdmUsernameOps4)this.admService.GetUsernameOps();
            admUsernameOps.PingIAdmUsernameOps4();

            var authParams = parameters.AuthenticationParameters;
            var userParams = parameters.UsernameParameters;
            var answerData = parameters.SecurityQuestionParameters;

            this.logger.Trace("Begin credential verification (Username: {0})", authParams.Username);

            try
            {
                string normalizedUserName;
                admUsernameOps.VerifyCredentialsEx2(
                    authParams.Username, authParams.Password, userParams.DefaultDomain,
                    userParams.UsernameProperties, answerData.SecurityAnswerTemplate, answerData.SecurityUserAnswer, out normalizedUserName);

                parameters.NormalizedUsername = normalizedUserName;

                this.logger.Trace("End credential verification (Success)");
            }
            catch (Exception ex)
            {
                this.logger.Trace("Credential verification failed (Error: {0})", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Determines whether the user can unlock account.
        /// </summary>
        /// <param name="username">Username.</param>
        /// <param name="usernameParameters">Username parameters.</param>
        /// <returns>True if Self Unlock is active for user.</returns>
        public bool IsSelfUnlockEnabledForUser(string username, UsernameParameters usernameParameters)
        {
            // An empty username is rejected as well as a null one, both with
            // ArgumentNullException.
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }
            if (usernameParameters == null)
            {
                throw new ArgumentNullException("usernameParameters");
            }

            // Every failure from here on, whether getting the factory, creating the manager or
            // reading the property, yields false, so false means either unlocking is not allowed
            // or the answer could not be obtained.
            try
            {
                var selfPasswordResetManagerFactory = (IAdmSelfPasswordResetManagerFactory3)this.admService.GetSelfPasswordResetManagerFactory();
                selfPasswordResetManagerFactory.PingIAdmSelfPasswordResetManagerFactory3();

                string userDN;
                // The factory returns the user's distinguished name through userDN; it is the key
                // used to release the manager afterwards.
                var selfPasswordResetManager = (IAdmSelfPasswordResetManager3)selfPasswordResetManagerFactory.CreateManagerEx(
                    username,
                    usernameParameters.DefaultDomain,
                    usernameParameters.UsernameProperties,
                    null,
                    out userDN);

                try
                {
                    selfPasswordResetManager.PingIAdmSelfPasswordResetManager3();
                    return selfPasswordResetManager.CanAccountBeUnlocked;
                }
                finally
                {
                    // Releasing in finally frees the manager even when the ping or the property
                    // read throws; if CreateManagerEx itself throws there is nothing to release
                    // and control goes straight to the outer catch.
                    selfPasswordResetManagerFactory.ReleaseManager(userDN);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Open AdsPath with impersonation of NetworkCredential user.
        /// </summary>
        /// <param name="path">Сore path.</param>
        /// <param name="credential">user credential.</param>
        /// <param name="useFastBind">Flag for fast binding.</param>
        public IAdmTop OpenObject(string path, NetworkCredential credential, bool useFastBind)
        {
            // A null path is rejected; a null credential is allowed and leaves both user name and
            // password null for the service call.
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            string username = null;
            string password = null;
            if (credential != null)
            {
                username = NetworkCredentialHelper.ExtractUserName(credential);
                password = credential.Password;
            }

            // Starts with no authentication flags set; only the fast bind flag can be added, and
            // the combined value is passed to the service as an int.
            ADS_AUTHENTICATION_ENUM flags = 0;
            if (useFastBind)
            {
                flags = flags | ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND;
            }

            try
            {
                // Only the user name is traced, with a placeholder when no credential was given;
                // the password never reaches the log.
                this.logger.Trace("Begin OpenObject (Path: {0}, Username: {1})", path, username ?? "<NULL>");

                // The untyped result is cast to IAdmTop; an object not supporting that interface
                // throws inside the try and is traced like any other failure.
                var top = (IAdmTop)this.admService.OpenObject(path, username, password, (int)flags);

                this.logger.Trace("End OpenObject (Success)");
                return top;
            }
            catch (Exception ex)
            {
                this.logger.Trace("End OpenObject (Error: {0})", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Resolve user name.
        /// </summary>
        /// <param name="credential">user name.</param>
        /// <returns>Information about user.</returns>
        public IAdmUserInfo ResolveUsername(NetworkCredential credential)
        {
            string username = null;
            string password = null;
            if (credential != null)
            {
                username = NetworkCredentialHelper.ExtractUserName(credential);
                password = credential.Password;
            }
            // Null credentials yield null user name and password, which are passed on as they are;
            // the cast to the version 3 interface happens on every call.
            return ((IAdmUsernameOps3)this.admService.GetUsernameOps()).ResolveUsername(username, password);
        }

        /// <summary>
        /// Resolve user name.
        /// </summary>
        /// <param name="admLogonSession">Logon session.</param>
        /// <returns>Information about user.</returns>
        public IAdmUserInfo ResolveUsername(IAdmLogonSession admLogonSession)
        {
            // Needs the username operations object to support IAdmUsernameOps5; otherwise the cast
            // throws InvalidCastException.
            return ((IAdmUsernameOps5)this.admService.GetUsernameOps()).ResolveUsername(admLogonSession);
        }

        /// <summary>
        /// Returns object with Adaxes configuration queries.
        /// </summary>
        /// <returns>Object with Adaxes configuration queries.</returns>
        public IAdmConfigurationQueries GetConfigurationQueries()
        {
            return this.admService.GetConfigurationQueries();
        }

        /// <summary>
        /// Returns object with Exchange queries.
        /// </summary>
        /// <returns>Object with Exchange queries.</returns>
        public IAdmExchangeQueries2 GetExchangeQueries()
        {
            // The cast requires the server's Exchange queries object to support
            // IAdmExchangeQueries2.
            return (IAdmExchangeQueries2)this.admService.GetExchangeQueries();
        }

        /// <summary>
        /// Get an object which represents the Adaxes service.
        /// </summary>
        /// <returns>Adaxes Self-password reset.</returns>
        public IAdmSelfPasswordResetManagerFactory3 GetSelfPasswordResetManagerFactory()
        {
            return (IAdmSelfPasswordResetManagerFactory3)this.admService.GetSelfPasswordResetManagerFactory();
        }

        /// <summary>
        /// Creates log on session.
        /// </summary>
        /// <param name="credential">user credential.</param>
        /// <returns>Logon session.</returns>
        public IAdmLogonSession CreateLogonSession(NetworkCredential credential)
        {
            string username = null;
            string password = null;
            if (credential != null)
            {
                username = NetworkCredentialHelper.ExtractUserName(credential);
                password = credential.Password;
            }

            // Traces the user name, with a placeholder for a missing credential, never the
            // password; the session the service creates is returned as it is.
            this.logger.Trace("Begin CreateLogonSession (User: {0})", username ?? "<NULL>");

            try
            {
                var session = this.admService.CreateLogonSession(username, password);

                this.logger.Trace("End CreateLogonSession (Success)");

                return session;
            }
            catch (Exception ex)
            {
                this.logger.Trace("End CreateLogonSession (Error: {0})", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Open AdsPath with logon session impersonation.
        /// </summary>
        /// <param name="path">Сore path.</param>
        /// <param name="logonSession">Logon session.</param>
        /// <param name="useFastBind">Flag for fast binding.</param>
        public IAdmTop OpenObject(string path, IAdmLogonSession logonSession, bool useFastBind)
        {
            // Unlike the credential overload, a logon session is mandatory here, and the fast bind
            // choice goes to OpenObject2 as a bool instead of an ADSI flag value.
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            if (logonSession == null)
            {
                throw new ArgumentNullException("logonSession");
            }

            IAdmService5 adaxesService = this.admService;
            try
            {
                this.logger.Trace("Begin OpenObject (Path: {0}, Username: {1})", path, "Session");

                var top = (IAdmTop)adaxesService.OpenObject2(path, logonSession, useFastBind);

                this.logger.Trace("End OpenObject (Success)");
                return top;
            }
            catch (Exception ex)
            {
                this.logger.Trace("End OpenObject (Error: {0})", ex.Message);
                throw;
            }
        }

        // IAdaxesService declares this overload; like the logon session form it binds without fast bind.
        public Task<IAdmTop> OpenObjectAsync(string path, NetworkCredential credential) => Task.Run(() => OpenObject(path, credential, false));

        /// <summary>
        /// Argument checks and the begin trace run synchronously, so a null path or session throws
        /// from this call instead of faulting the task. The object is always opened without fast
        /// bind, like the credential overload of OpenObjectAsync.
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

            IAdmService5 adaxesService = this.admService;
            this.logger.Trace("Begin OpenObject (Path: {0}, Username: {1})", path, "Session");
            var taskCompletion = new TaskCompletionSource<IAdmTop>();

            // OpenObject2 is bound to a Func so BeginInvoke can run it off the calling thread; its
            // result arrives as object and is cast in the callback.
            Func<string, IAdmLogonSession, bool, object> openObjectFn = adaxesService.OpenObject2;
            openObjectFn.BeginInvoke(path, logonSession, false, (ar) =>
            {
                try
                {
                    var topObject = openObjectFn.EndInvoke(ar);

                    this.logger.Trace("End OpenObject (Success)");

                    // A result that cannot be cast to IAdmTop throws here and is caught below, so
                    // the task faults instead of the exception escaping on the callback thread.
                    taskCompletion.SetResult((IAdmTop)topObject);
                }
                catch (Exception ex)
                {
                    this.logger.Trace("End OpenObject (Error: {0})", ex.Message);
                    taskCompletion.SetException(ex);
                }
            }, null);

            return taskCompletion.Task;
        }

        /// <summary>
        /// Creates Notice Board manager.
        /// </summary>
        /// <returns>Adaxes Notice Board manager.</returns>
        public IAdmServiceNoticeBoard GetNoticeBoard()
        {
            return this.admService.GetNoticeBoard();
        }

        /// <summary>
        /// Gets an object which represents remote Authentication Provider.
        /// </summary>
        /// <returns>Adaxes Saml authentication provider.</returns>
        [Obsolete("Use the mechanism of authenticators (ISamlAuthenticator)")]
        public ISamlAuthenticationProvider GetLegacySamlAuthenticationProvider()
        {
            try
            {
                // The lookup, the cast and the ping all sit inside the try, so any of them failing
                // is reported the same way.
                var provider = (ISamlAuthenticationProvider)((IAdmServiceObjectProvider)this.admService).GetServiceObject(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_LEGACYSAMLAUTHPROVIDER);
                provider.PingIAdmSamlAuthenticationProvider();
                return provider;
            }
            catch (Exception)
            {
                // Every failure, whatever its type, becomes ServiceNotSupportFeatureException
                // naming this server; the original exception is discarded.
                throw new ServiceNotSupportFeatureException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.AdaxesServiceNotSupportFeatureTemplate,
                        this.DnsHostName));
            }
        }

        /// <summary>
        /// Checks if multifactor authentication is enabled on the Adaxes server.
        /// </summary>
        /// <returns>True, if multifactor authentication is enabled, false - otherwise.</returns>
        public bool IsMultifactorEnabled()
        {
            // Only a NotSupportedException while obtaining the queries object is treated as
            // disabled; other exceptions from that step propagate to the caller.
            IAdmMultifactorAuthenticationQueries queries;
            try
            {
                queries = this.GetMultifactorAuthenticationQueries();
            }
            catch (NotSupportedException)
            {
                return false;
            }

            // Builds the trace label from nameof, giving
            // "IAdmMultifactorAuthenticationQueries.GetTotpApplications".
            var methodName = $"{nameof(IAdmMultifactorAuthenticationQueries)}.{nameof(IAdmMultifactorAuthenticationQueries.GetTotpApplications)}";

            this.logger.Trace("Enter {0}", methodName);

            try
            {
                var applications = queries.GetTotpApplications();
                this.logger.Trace("Exit {0}", methodName);
                // The answer is the negation of IsNullOrEmpty on the returned TOTP application
                // list; errors from the query are traced with the full exception and rethrown.
                return !applications.IsNullOrEmpty();
            }
            catch (Exception ex)
            {
                this.logger.Trace("Exit {0}. Exception {1}", methodName, ex);
                throw;
            }
        }

        /// <summary>
        /// Asks the server for its authentication provider without any ping. When GetRemoteObject
        /// reports the feature as unsupported, which includes remoting failures, the legacy factory
        /// builds a manager instead; any other exception, such as a failed cast, propagates.
        /// </summary>
        public IAuthenticationManager GetAuthenticationManager()
        {
            try
            {
                return this.GetRemoteObject<IAuthenticationManager>(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_AUTHPROVIDER, null);
            }
            catch (ServiceNotSupportFeatureException)
            {
                return this.authenticationManagerLegacyFactory(this);
            }
        }

        /// <summary>
        /// Returns object with multifactor authentication queries.
        /// </summary>
        /// <returns>Object with multifactor authentication queries.</returns>
        public IAdmMultifactorAuthenticationQueries GetMultifactorAuthenticationQueries()
        {
            // The ping runs inside GetRemoteObject's inner try, so a remoting failure during the
            // ping is also converted into ServiceNotSupportFeatureException.
            return this.GetRemoteObject<IAdmMultifactorAuthenticationQueries>(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MULTIFACTORAUTHQUERIES, x => x.PingIAdmMultifactorAuthenticationQueries());
        }

        /// <summary>
        /// Builds one ManagedDomain per domain reported by the service. For each domain it also
        /// reads the Exchange organization types, the recycle-bin setting and the Exchange support
        /// flag; those helpers swallow their own errors and return null or false, so one domain's
        /// missing data does not stop the list. Failures in enumeration or in building a
        /// ManagedDomain abort the whole list and are traced with the exception and rethrown.
        /// </summary>
        private ReadOnlyCollection<ManagedDomain> CreateManagedDomains()
        {
            try
            {
                this.logger.Trace("Enter {0}", "AdaxesService.CreateManagedDomains");

                var admManagedDomainInfoCollection = this.admService.GetManagedDomains();
                var collection = new System.Collections.Generic.List<ManagedDomain>();
                foreach (IAdmManagedDomainInfo admDomainInfo in admManagedDomainInfoCollection)
                {
                    ADM_EXCHANGE_ORGTYPE_ENUM? orgs = GetAvailableExchangeOrganizationTypes(admDomainInfo);
                    // Opens the domain's RootDSE once per domain, so building the list makes an
                    // extra remote bind for every managed domain.
                    bool isRecycleBinEnabled = this.IsRecycleBinEnabled(admDomainInfo.Name);
                    bool isExchangeOnPremise = this.IsExchangeOnPremise(admDomainInfo);
                    var managedDomain = new ManagedDomain(
                        new Guid(admDomainInfo.Guid),
                        admDomainInfo.Name,
                        admDomainInfo.NetbiosName,
                        admDomainInfo.Forest,
                        admDomainInfo.Status,
                        admDomainInfo.DefaultNamingContext,
                        admDomainInfo.Mode,
                        orgs,
                        isRecycleBinEnabled,
                        isExchangeOnPremise);
                    collection.Add(managedDomain);
                }

                this.logger.Trace("Exit {0}", "AdaxesService.CreateManagedDomains");
                return collection.AsReadOnly();
            }
            catch (Exception ex)
            {
                this.logger.Trace("Exit {0}. Exception {1}", "AdaxesService.CreateManagedDomains", ex);
                throw;
            }
        }

        private ADM_EXCHANGE_ORGTYPE_ENUM? GetAvailableExchangeOrganizationTypes(IAdmManagedDomainInfo admDomainInfo)
        {
            // Domain info objects that do not implement the version 3 interface give no
            // organization types.
            var admManagedDomainInfo = admDomainInfo as IAdmManagedDomainInfo3;
            if (admManagedDomainInfo != null)
            {
                try
                {
                    // Exceptions from reading the property are swallowed; null then stands for
                    // unknown rather than none.
                    return admManagedDomainInfo.AvailableExchangeOrganizationTypes;
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        private bool IsExchangeOnPremise(IAdmManagedDomainInfo admDomainInfo)
        {
            // The version 2 interface is required; without it, or if the ping or property read
            // throws, the domain is reported as not supporting Exchange.
            var admFeaturesToggle = admDomainInfo as IAdmManagedDomainInfo2;
            if (admFeaturesToggle != null)
            {
                try
                {
                    admFeaturesToggle.Ping();
                    return admFeaturesToggle.IsExchangeSupported;
                }
                catch (Exception)
                {
                }
            }

            return false;
        }

        private bool IsRecycleBinEnabled(string domainName)
        {
            try
            {
                // Builds the path to the domain's RootDSE from the domain name.
                var path = new AdsPath(domainName, "RootDSE");

                // Binds with no user name, no password and no flags; the result is cast to IAdmTop
                // before the attribute is read.
                var domainRoot = (IAdmTop)this.admService.OpenObject(path.ToString(), null, null, 0);

                // A missing attribute or a non-Boolean value makes this throw, and the catch
                // reports the recycle bin as disabled; a bind failure does the same.
                bool isRecycleBinEnabled = (bool)domainRoot
                    .Get("adm-RecycleBinEnabled");

                return isRecycleBinEnabled;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches a service object by identifier, casts it to T and optionally pings it. The
        /// caught remoting exceptions and ServiceNotSupportFeatureException are replaced by a fresh
        /// ServiceNotSupportFeatureException naming this server; other exceptions, such as an
        /// InvalidCastException from the cast, pass through unchanged. The outer catch traces every
        /// failure, including the replaced ones, before rethrowing.
        /// </summary>
        private T GetRemoteObject<T>(ADM_SERVICEOBJECTID_ENUM objId, Action<T> pingMethod)
        {
            // ToString("G") gives the enum member name, so the label reads like
            // IAdmServiceObjectProvider.GetRemoteObject(ADM_SERVICEOBJECTID_AUTHPROVIDER).
            var methodName = "IAdmServiceObjectProvider.GetRemoteObject(" + objId.ToString("G") + ")";

            this.logger.Trace("Enter {0}", methodName);

            try
            {
                try
                {
                    var remoteObject = (T)((IAdmServiceObjectProvider)this.admService).GetServiceObject(objId);

                    // A null ping delegate skips verification, as GetAuthenticationManager does.
                    if (pingMethod != null)
                    {
                        pingMethod(remoteObject);
                    }

                    this.logger.Trace("Exit {0}", methodName);
                    return remoteObject;
                }
                catch (Daldalio.Remoting.RemotingException)
                {
                    // Replacing the exception drops the original one; only the server name reaches
                    // the caller's message.
                    throw this.CreateFeatureNotSupportedException();
                }
                catch (ServiceNotSupportFeatureException)
                {
                    // Throwing a new instance instead of the caught one gives every
                    // unsupported-feature failure the same message format.
                    throw this.CreateFeatureNotSupportedException();
                }
            }
            catch (Exception ex)
            {
                this.logger.Trace("Exit {0}. Exception {1}", methodName, ex);
                throw;
            }
        }

        /// <summary>
        /// Formats the resource template with the current culture and the server's DNS name, which
        /// is read from the service at that moment.
        /// </summary>
        private ServiceNotSupportFeatureException CreateFeatureNotSupportedException()
        {
            return new ServiceNotSupportFeatureException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.AdaxesServiceNotSupportFeatureTemplate,
                    this.DnsHostName));
        }

        /// <summary>
        /// Mirrors VerifyCredentialsEx2's parameters, including the out normalized user name, so
        /// the method can be invoked asynchronously through BeginInvoke and EndInvoke.
        /// </summary>
        private delegate void VerifyCredentialDelegate(
            string usernameArg, string passwordArg, string defaultDomainArg,
            string[] usernamePropertiesArg, string securityAnswerTemplateArg, string securityUserAnswerArg, out string normalizedUserNameArg);
    }
}
