/*
 * Builds managed domain and forest objects for on-premises Active Directory by reading, over LDAP,
 * a domain's naming contexts, SID, GUID, NetBIOS name, infrastructure data and Exchange presence.
 * It also checks that a service account can bind and belongs to an administrators group, and
 * reports a domain as outdated when its UPN suffixes change. GetDomainInfo, GetForestInfo and
 * Exchange detection open their connections through CreateConnection. CreateConnection picks a
 * domain controller and port with GetDirectoryIdentifier, using the allowed-DC configuration and
 * the managed domain's SSL setting. DirectoryExceptions on the main paths are rebuilt by
 * DirectoryErrorExceptionBuilder with the domain or server name. Exchange detection and
 * forest-trust lookup failures are only logged, so domain and forest creation can still finish.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Configuration.Relations;
using Daldalio.Adaxes.Directory.Ldap;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Resources;
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
    /// <summary>
    /// Declares no fields of its own; apart from the overrides, every helper is static and works
    /// only from its arguments and global configuration singletons.
    /// </summary>
    internal class OnPremiseDomainManager : DirectoryConnectorDomainManager<OnPremiseDirectoryConnector>
    {
        #region Constructor

        public OnPremiseDomainManager(OnPremiseDirectoryConnector connector)
        : base(connector)
        {
        }

        #endregion

        #region Overrides

        /// <exception cref="DomainInitializationException">
        /// Error occurred during the domain initialization.</exception>
        public override ManagedDomain InitializeDomain(string domainName,
            DomainConnectionInfoBase connectionInfo, ManagedDomainSettings settings)
        {
            // The cast runs before the try block, so a connection info of another type throws
            // InvalidCastException directly instead of a DomainInitializationException.
            OnPremiseDomainConnectionInfo onpremConnectionInfo = (OnPremiseDomainConnectionInfo)connectionInfo;

            OnPremiseDomainDirectoryInfo domainInfo;
            try
            {
                domainInfo = GetDomainInfo(onpremConnectionInfo);
                // Domain info is saved only after a full successful fetch, so the catch block can
                // fall back to data from an earlier successful initialization of the same domain
                // name.
                SaveLastKnownDomainInfo(domainInfo);

                ManagedDomain domain = new OnPremiseManagedDomain(domainInfo,
                    ManagedDomainStatusInfo.GetOperating(),
                    onpremConnectionInfo.OnPremiseDomainCredential,
                    (OnPremiseManagedDomainSettings)settings);

                return domain;
            }
            catch (Exception ex)
            {
                // On any failure, including one from SaveLastKnownDomainInfo, the last stored info
                // is reused so the inactive domain still shows its previously known names and
                // contexts.
                domainInfo = TryLoadLastKnownDomainInfo(onpremConnectionInfo.DomainName)
                    as OnPremiseDomainDirectoryInfo;
                if (domainInfo == null)
                {
                    // With nothing stored, the inactive domain carries only its name.
                    domainInfo = new OnPremiseDomainDirectoryInfo
                    {
                        DomainName = onpremConnectionInfo.DomainName
                    };
                }

                ManagedDomain domain = new OnPremiseManagedDomain(domainInfo,
                    ManagedDomainStatusInfo.GetInactive(ex),
                    onpremConnectionInfo.OnPremiseDomainCredential,
                    (OnPremiseManagedDomainSettings)settings);

                // The inactive domain travels inside the exception, so a caller that catches it
                // still receives a domain object with the failure status; it passes the original
                // message and the original's inner exception.
                throw new DomainInitializationException(ex.Message, ex.InnerException, domain);
            }
        }

        /// <exception cref="InvalidOperationException"><c>InvalidOperationException</c>.</exception>
        public override ManagedForest CreateForest(ManagedDomain domain)
        {
            OnPremiseDomainConnectionInfo connectionInfo =
                (OnPremiseDomainConnectionInfo)domain.GetConnectionInfo(true);

            // Forest info is read live on every call and nothing is cached; directory errors
            // arrive already converted by GetForestInfo.
            OnPremiseForestDirectoryInfo forestInfo
                = GetForestInfo(connectionInfo);

            ManagedForest forest = new OnPremiseManagedForest(forestInfo);
            return forest;
        }

        public override IVerifyCredentialResult ValidateServiceAccount(DomainConnectionInfoBase connectionInfo)
        {
            ExceptionHelper.ThrowIfNull(connectionInfo, "connectionInfo");

            OnPremiseDomainConnectionInfo onpremiseConnectionInfo
                = connectionInfo as OnPremiseDomainConnectionInfo;
            string domainName = onpremiseConnectionInfo.DomainName;
            NetworkCredential networkCredential
                = onpremiseConnectionInfo.OnPremiseDomainCredential.NetworkCredential;
            // The same user name is used for the Windows logon, for the group-membership lookup
            // and in every result message.
            string username = NetworkCredentialHelper.ExtractUserName(networkCredential);

            // The identifier honours the allowed domain controllers and, for a managed domain, its
            // SSL setting.
            NtdsDirectoryIdentifier identifier = GetDirectoryIdentifier(domainName);

            // The rootDSE is read before binding because its DefaultNamingContext names the domain
            // head object that holds the domain SID.
            NtdsRootDse rootDse = NtdsRootDse.GetRootDse(identifier);
            Sid domainSid;

            // verify user credential and get domain sid
            using (LdapConnection connection = new LdapConnectionBuilder(identifier).Build())
            {
                try
                {
                    connection.Bind(networkCredential);
                }
                catch (LdapException ex)
                {
                    DirectoryComException convertedEx
                        = new DirectoryErrorExceptionBuilder(ex, connection).CreateException();

                    // With no explicit credential there is no user-supplied logon to report as
                    // invalid, so every bind error propagates as an exception.
                    if (networkCredential == null)
                    {
                        throw convertedEx;
                    }

                    // Only a logon failure becomes an InvalidCredentialResult; any other bind
                    // error, such as an unreachable server, is thrown to the caller.
                    if (convertedEx.HResult != ComHresult.FromWin32(COMConstants.ERROR_LOGON_FAILURE))
                    {
                        throw convertedEx;
                    }

                    return new InvalidCredentialResult(convertedEx);
                }

                LdapSearchHelper searchHelper = new LdapSearchHelper(connection);

                try
                {
                    // Reads the domain head object and builds the SID from offset 0 of objectSid;
                    // objectGuid is requested as well but not used here.
                    domainSid = new Sid(LdapSearchHelper.GetBinaryValue(searchHelper.FetchSingleEntry(
                        rootDse.DefaultNamingContext, true, new[] { "objectSid", "objectGuid" }), "objectSid", true), 0);
                }
                catch (Exception ex)
                {
                    // When the SID cannot be read, the error is logged and a result with notAdmin
                    // false is returned, so Succeeded is true and the admin check below is
                    // skipped.
                    Logger.Log(LogMessagesService.ErrorValidateDomainServiceAccount, new object[] { username, domainName },
                        new LogMessageOptions
                        {
                            Exception = ex
                        });

                    return new VerifyCredentialResult(username, domainName, false);
                }
            }

            // verify domain admin
            using (LdapGroupMembershipHelper membershipHelper
                = new LdapGroupMembershipHelper(domainName, networkCredential))
            {
                // The network logon runs only for an explicit credential, so a wrong password is
                // also caught on the Windows logon path. A LogonFailureException turns into an
                // invalid-credential result.
                if (networkCredential != null)
                {
                    try
                    {
                        NetworkCredentialHelper.LogonUser(
                            username, domainName, networkCredential.Password,
                            LOGON32_LOGON.LOGON32_LOGON_NETWORK,
                            LOGON32_PROVIDER.LOGON32_PROVIDER_DEFAULT);
                    }
                    catch (DomainIsNotTrustedException)
                    {
                        // this is not a critical error as:
                        // 1. in case of limited trust, we still can check the membership below
                        // 2. in case of domain without any trust, the following check below is likely
                        //    to fail unless it is performed under an account with full trust to that domain
                    }
                    catch (LogonFailureException ex)
                    {
                        return new InvalidCredentialResult(ex);
                    }
                }

                try
                {
                    // Builtin Administrators has no domain part, while Domain Admins and
                    // Enterprise Admins are built from this domain's SID, so they only match the
                    // groups of this domain.
                    Sid[] targetGroups = new Sid[]
                    {
                        new Sid(WellKnownSidType.BuiltinAdministratorsSid, null),
                        new Sid(WellKnownSidType.AccountDomainAdminsSid, domainSid),
                        new Sid(WellKnownSidType.AccountEnterpriseAdminsSid, domainSid)
                    };

                    // Each parent group SID is compared with the three targets, and the first
                    // match ends the search. For example, groups [Domain Users, Domain Admins]
                    // match on the second entry.
                    IList<Sid> groups = membershipHelper.GetParentGroups(username);
                    foreach (Sid groupSid in groups)
                    {
                        foreach (Sid targetSid in targetGroups)
                        {
                            if (groupSid.Equals(targetSid))
                            {
                                // A match builds the result with notAdmin false, so Succeeded is
                                // true.
                                return new VerifyCredentialResult(username, domainName, false);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed membership lookup is logged and reported like the SID failure
                    // above, with a result whose Succeeded is true.
                    Logger.Log(LogMessagesService.ErrorValidateDomainServiceAccount, new object[] { username, domainName },
                        new LogMessageOptions
                        {
                            Exception = ex
                        });

                    return new VerifyCredentialResult(username, domainName, false);
                }
            }

            // Reached only when no parent group matched; notAdmin true makes Succeeded false, and
            // ToException and ToErrorDto then describe the missing membership.
            return new VerifyCredentialResult(username, domainName, true);
        }

        /// <summary>
        /// Outcome of a service-account check. The notAdmin flag drives every member: when it is
        /// false, Succeeded is true and both conversions return null.
        /// </summary>
        private class VerifyCredentialResult : IVerifyCredentialResult
        {
            /// <summary>
            /// Display names of the three groups checked in ValidateServiceAccount, in the same
            /// order; they appear only in messages.
            /// </summary>
            private static readonly string[] adminGroups = new[] {
                @"Builtin\Administrators", "Domain Admins", "Enterprise Admins"
            };

            private readonly string username;
            private readonly string domainName;
            private readonly bool notAdmin;

            public VerifyCredentialResult(string username, string domainName, bool notAdmin)
            {
                this.username = username;
                this.domainName = domainName;
                this.notAdmin = notAdmin;
            }

            public bool Succeeded => !notAdmin;

            /// <summary>
            /// When notAdmin is set, a DirectoryComException with the plain-text message and a
            /// Win32-derived HRESULT is thrown from here; otherwise null is returned.
            /// </summary>
            public Exception ToException(bool forLegacy)
            {
                if (notAdmin)
                {
                    throw new DirectoryComException(BuildNotAdminMessage(), ComHresult.FromWin32(1313));
                }

                return null;
            }

            /// <summary>
            /// The DTO carries both the plain and the HTML form of the same message, with
            /// CanContinue set to true.
            /// </summary>
            public VerifyCredentialErrorDto ToErrorDto()
            {
                if (notAdmin)
                {
                    return new VerifyCredentialErrorDto()
                    {
                        Title = AccessControlStrings.ReviewAccountPermissions,
                        CanContinue = true,
                        Message = BuildNotAdminMessage(),
                        MessageHtml = BuildNotAdminMessageHtml()
                    };
                }

                return null;
            }

            /// <summary>
            /// The output has the formatted first line with user and domain, a blank line, the
            /// second text, one " - name" line per group (for example " - Domain Admins"), a blank
            /// line and the third text.
            /// </summary>
            private string BuildNotAdminMessage()
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(string.Format(CultureInfo.CurrentCulture, AccessControlStrings.ErrorServiceAccountIsNotAdmin1, username, domainName));
                builder.AppendLine();
                builder.AppendLine(AccessControlStrings.ErrorServiceAccountIsNotAdmin2);
                foreach (string group in adminGroups)
                {
                    builder.AppendLine($" - {group}");
                }
                builder.AppendLine();
                builder.AppendLine(AccessControlStrings.ErrorServiceAccountIsNotAdmin3);

                return builder.ToString();
            }

            /// <summary>
            /// Mirrors the plain message. The resource texts and the formatted user and domain line
            /// are HTML-encoded and separated by &lt;br/&gt;&lt;br/&gt;. The fixed group names are
            /// appended as list items without encoding.
            /// </summary>
            private string BuildNotAdminMessageHtml()
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(WebUtility.HtmlEncode(
                    string.Format(CultureInfo.CurrentCulture, AccessControlStrings.ErrorServiceAccountIsNotAdmin1, username, domainName)));
                builder.Append("<br/><br/>");
                builder.Append(WebUtility.HtmlEncode(AccessControlStrings.ErrorServiceAccountIsNotAdmin2));
                builder.Append("<ul>");
                foreach (string group in adminGroups)
                {
                    builder.Append($"<li>{group}</li>");
                }
                builder.Append("</ul>");
                builder.Append(WebUtility.HtmlEncode(AccessControlStrings.ErrorServiceAccountIsNotAdmin3));

                return builder.ToString();
            }
        }

        /// <summary>
        /// Checks whether the UPN suffixes of the domain have changed.
        /// </summary>
        /// <returns><c>true</c> if this object is outdated,
        /// <c>false</c> otherwise</returns>
        public override bool IsDomainDataOutdated(ManagedDomain domain)
        {
            // A non-operating domain is never reported as outdated, and no directory request is
            // made for it.
            if (false == domain.Status.IsOperating)
            {
                return false;
            }

            OnPremiseManagedDomain onpremDomain = (OnPremiseManagedDomain)domain;
            // Resolves the port from the managed domain object itself, unlike
            // GetDirectoryIdentifier, which works from a name.
            NtdsDirectoryIdentifier directoryIdentifier = DirectoryIdentifierPortResolver.Resolve(onpremDomain);

            try
            {
                // Takes a pooled connection with secure authentication; disposing it at the end of
                // the using block returns control to the pool.
                using (ILdapConnection connection
                    = LdapConnectionPool.Instance.GetConnection(directoryIdentifier,
                    ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION, "OnPremiseDomainManager"))
                {
                    DirectoryInfrastructureHelper helper = new DirectoryInfrastructureHelper(connection);

                    // The expected set is the domain name plus the forest's custom UPN suffixes,
                    // compared case-insensitively, so differences in letter case alone never count
                    // as a change.
                    HashSet<string> upnSuffixes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    upnSuffixes.Add(domain.Name);
                    upnSuffixes.UnionWith(helper.FetchCustomUpnSuffixes());

                    // 1. consider OnPremiseDomainStatus.IsDomainDataOutdated() as a source
                    //  of domain changed notification from the LDAP connector,
                    //	we would detect changes together with the notification
                    // 2. OnPremiseManagedForest is constantly relying on forest info changes
                    // from OnPremiseDomainConnector, so we don't need extra check for forest changes here
                    if (false == upnSuffixes.SetEquals(onpremDomain.UpnSuffixes))
                    {
                        return true;
                    }
                }
            }
            catch (DirectoryException)
            {
                // domain status will be inactive
            }

            // Also reached when the directory query failed, so a connection error is not treated
            // as outdated data.
            return false;
        }

        /// <summary>
        /// Unregistering needs no cleanup, because this manager keeps no per-domain state.
        /// </summary>
        public override void OnDomainUnregistered(ManagedDomain domain)
        {
            // do nothing
        }

        #endregion

        #region Public & internal methods

        /// <summary>
        /// Strips any port from the input, picks a port with DirectoryIdentifierPortSelector and
        /// returns the DomainName from that server's rootDSE, so a controller host name maps to the
        /// domain name the directory reports.
        /// </summary>
        public static string NormalizeDomainName(string domainName)
        {
            string serverNameOnly = NtdsDirectoryIdentifier.GetServerWithoutPort(domainName);
            NtdsDirectoryIdentifier identifier
                = DirectoryIdentifierPortSelector.SelectPort(new NtdsDirectoryIdentifier(serverNameOnly));

            try
            {
                NtdsRootDse dse = NtdsRootDse.GetRootDse(identifier);
                return dse.DomainName;
            }
            catch (DirectoryException ex)
            {
                // The error is reported against the server name without its port.
                throw new DirectoryErrorExceptionBuilder(ex, serverNameOnly).CreateException();
            }
        }

        /// <exception cref="ArgumentNullException"><c>ArgumentNullException</c>.</exception>
        /// <exception cref="NotSupportedException"><c>NotSupportedException</c>.</exception>
        /// <remarks>
        /// See also static helper methods in DirectorySessionService.
        /// </remarks>
        private static OnPremiseDomainDirectoryInfo GetDomainInfo(OnPremiseDomainConnectionInfo connectionInfo)
        {
            string domainName = connectionInfo.DomainName;
            // Fields are filled step by step; a DirectoryException at any step discards the partly
            // filled info and is rethrown in converted form.
            OnPremiseDomainDirectoryInfo info = new OnPremiseDomainDirectoryInfo();
            info.DomainName = connectionInfo.DomainName;

            try
            {
                // 1. get naming contexts from rootDSE
                NetworkCredential credential = connectionInfo.OnPremiseDomainCredential.NetworkCredential;

                // Server info uses a plain identifier for the domain name with the caller's
                // credential, without the allowed-DC and SSL selection that CreateConnection
                // applies below.
                NtdsServerInfo serverInfo = OnPremiseServerInfoFactory.PrivateGetServerInfo(
                    new NtdsDirectoryIdentifier(domainName), credential);

                info.DefaultNamingContext = serverInfo.RootDse.DefaultNamingContext;
                info.ConfigNamingContext = serverInfo.RootDse.ConfigurationNamingContext;
                info.SchemaNamingContext = serverInfo.RootDse.SchemaNamingContext;

                // 2. get domain SID
                using (ILdapConnection connection = CreateConnection(domainName, credential))
                {
                    LdapSearchHelper searchHelper = new LdapSearchHelper(connection);
                    // A single read of the domain head object supplies both the SID and the GUID.
                    var result = searchHelper.FetchSingleEntry(serverInfo.RootDse.DefaultNamingContext, true, new[] { "objectSid", "objectGuid" });
                    byte[] sid = LdapSearchHelper.GetBinaryValue(result, "objectSid", true);
                    info.Sid = new Sid(sid, 0);

                    // also domain object guid
                    byte[] guidBytes = LdapSearchHelper.GetBinaryValue(result, "objectGuid", true);
                    // The Guid constructor needs exactly 16 bytes, which is the size of an
                    // objectGuid value.
                    info.Guid = new Guid(guidBytes);

                    // 3. initialize the domain infrastructure info
                    DirectoryInfrastructureHelper infrastructureHelper = new DirectoryInfrastructureHelper(connection);
                    // DCs, trusts, functional level and UPN suffixes all come through the same
                    // connection, and so does the forest name read next.
                    info.InfrastructureInfo = GetDomainInfrastructureInfo(infrastructureHelper);
                    info.ForestName = infrastructureHelper.ForestName;

                    // 4. get the netbios name
                    string template = "(&({0}={1})({2}={3}))";
                    // Produces "(&(objectCategory=crossRef)(nCName=<escaped default naming
                    // context>))", the crossRef object of this domain in the configuration
                    // partition.
                    string filter = string.Format(CultureInfo.InvariantCulture, template,
                        "objectCategory",
                        "crossRef",
                        "nCName",
                        Transform.EscapeLdapFilterValue(serverInfo.RootDse.DefaultNamingContext));

                    // The code reads the first match only. An empty collection makes the indexer
                    // throw an exception that is not a DirectoryException, so it passes through
                    // unconverted.
                    SearchResultEntryCollection entryCollection = searchHelper.FetchSubtree(
                        serverInfo.RootDse.ConfigurationNamingContext,
                        filter, true, "nETBIOSName");
                    info.NetbiosName
                        = LdapSearchHelper.GetTextValue(entryCollection[0], "nETBIOSName", true);

                    // 5. get Exchange installed flag
                    // this should be at the end so we try to get exchange version only after
                    // just retrived Domain info
                    info.ExchangeInstalled
                        = DetectIfExchangeInstalled(domainName, credential, info.ConfigNamingContext);
                }

                return info;
            }
            catch (DirectoryException ex)
            {
                // Converts the error with the domain name so messages name the domain being
                // initialized.
                throw new DirectoryErrorExceptionBuilder(ex, domainName).CreateException();
            }
        }

        /// <exception cref="ArgumentNullException"><c>ArgumentNullException</c>.</exception>
        /// <exception cref="OnPremiseADMException"><c>OnPremiseADMException</c>.</exception>
        private static OnPremiseForestDirectoryInfo GetForestInfo(OnPremiseDomainConnectionInfo connectionInfo)
        {
            ExceptionHelper.ThrowIfNull(connectionInfo, nameof(connectionInfo));
            string domainName = connectionInfo.DomainName;

            try
            {
                NetworkCredential credential = connectionInfo.OnPremiseDomainCredential.NetworkCredential;
                string forestName;
                List<string> domainNames;
                ADM_FOREST_FUNCTIONAL_LEVEL_ENUM flevel;
                string forestRootDomainName;

                // 1. initialize the forest infrastructure info
                using (ILdapConnection connection = CreateConnection(domainName, credential))
                {
                    DirectoryInfrastructureHelper infrastructureHelper
                        = new DirectoryInfrastructureHelper(connection);

                    forestName = infrastructureHelper.ForestName;
                    // Domain names and the forest functional level are read from the connecting
                    // domain's view of the forest.
                    domainNames = infrastructureHelper.FetchDomainNames();
                    flevel = infrastructureHelper.FetchForestFunctionalLevel();

                    // if not available use the connecting domain DN
                    forestRootDomainName = AdsiHelper.GetObjectDomain(
                        new DN(infrastructureHelper.ForestRootDomain));
                }

                // Trusts are read with the stored credential of the forest root domain when that
                // domain is managed and operating; otherwise the caller's credential is used.
                NetworkCredential rootDomainCredential = credential;
                if (ManagedDomainServices.TryGetManagedDomain(
                    forestRootDomainName, out ManagedDomain forestRootDomain)
                    && forestRootDomain.Status.IsOperating)
                {
                    rootDomainCredential = ((OnPremiseManagedDomain)forestRootDomain).NetworkCredential;
                }

                List<TrustedRelation> relations;
                try
                {
                    // Only forest-level trusts are returned, and null when there are none.
                    relations = FetchForestRelations(forestRootDomainName, rootDomainCredential);
                }
                catch (COMException ex)
                {
                    // retrieved relations are not critical for work, so log the error and continue
                    relations = null;
                    // A COMException while reading trusts is logged and relations stay null, so
                    // the forest is still built without trust data.
                    Logger.Log(1117, domainName,
                        new LogMessageOptions
                        {
                            Exception = ex
                        });
                }
                // The same forest name is passed to both the infrastructure info and the directory
                // info.
                OnPremiseForestInfrastructureInfo info = new OnPremiseForestInfrastructureInfo(
                        forestName, domainNames, flevel, relations);

                // 5. prepare the forest directory info
                OnPremiseForestDirectoryInfo forestInfo = new OnPremiseForestDirectoryInfo(forestName, info);
                return forestInfo;
            }
            catch (DirectoryException ex)
            {
                throw new DirectoryErrorExceptionBuilder(ex, domainName).CreateException();
            }
        }
        #endregion

        #region Private members

        /// <summary>
        /// Returns the identifier used to reach a domain, based on the allowed domain controllers
        /// and the managed domain's SSL setting.
        /// </summary>
        private static NtdsDirectoryIdentifier GetDirectoryIdentifier(string domainName)
        {
            AllowedDCCollection dcCollection =
                ManagedDomainConfigurationSettings.Instance.GetAllowedDomainControllers(domainName);

            SslUsage sslUsage = GetSslUsageFromDomain(domainName);

            bool forceSsl;
            if (SslUsage.Undefined == sslUsage)
            {
                if (dcCollection != null)
                {
                    //try to get ssl connection if is is available
                    try
                    {
                        // With an undefined SSL setting, the default port (null) is tried first.
                        return dcCollection.GetFirstAvailableDC(null);
                    }
                    catch (DirectoryComException ex)
                    {
                        // Only one specific error code triggers a retry on the secure port; any
                        // other error is rethrown unchanged.
                        if (ex.ErrorCode != ComHresult.FromWin32(8207))
                        {
                            throw;
                        }

                        // Retry of the same controller search on LdapConstants.DefaultSecurePort.
                        return dcCollection.GetFirstAvailableDC(LdapConstants.DefaultSecurePort);
                    }
                }
                else
                {
                    // With no allowed-DC list and no SSL setting, port selection is left to
                    // DirectoryIdentifierPortResolver.
                    return DirectoryIdentifierPortResolver.Resolve(domainName);
                }
            }
            else
            {
                // Only SslUsage.Always forces the secure port; every other defined value uses the
                // default port.
                forceSsl = (sslUsage == SslUsage.Always);
            }
            // Example: Always with an allowed-DC list gives the first available controller on the
            // secure port; any other defined value without a list gives the plain domain name on
            // the default port.
            if (dcCollection != null)
            {
                if (!forceSsl)
                {
                    return dcCollection.GetFirstAvailableDC(null);
                }
                else // forceSsl
                {
                    return dcCollection.GetFirstAvailableDC(LdapConstants.DefaultSecurePort);
                }
            }
            else
            {
                if (!forceSsl)
                {
                    return new NtdsDirectoryIdentifier(domainName);
                }
                else // forceSsl
                {
                    return new NtdsDirectoryIdentifier(domainName, LdapConstants.DefaultSecurePort);
                }
            }
        }

        /// <summary>
        /// Returns the SSL usage of the managed domain, or Undefined if the domain is not managed.
        /// </summary>
        private static SslUsage GetSslUsageFromDomain(string domainName)
        {
            // A managed domain of another type fails the cast; an unmanaged name yields Undefined,
            // which sends GetDirectoryIdentifier down its probing path.
            if (ManagedDomainServices.TryGetManagedDomain(domainName, out ManagedDomain domain))
            {
                return ((OnPremiseManagedDomain)domain).Settings.SslUsage;
            }
            return SslUsage.Undefined;
        }

        /// <exception cref="ArgumentException"><c>ArgumentException</c>.</exception>
        /// <exception cref="DomainIsNotTrustedException"><c>DomainIsNotTrustedException</c>.</exception>
        /// <exception cref="LogonFailureException"><c>LogonFailureException</c>.</exception>
        private static ILdapConnection CreateConnection(string domainName, NetworkCredential credential)
        {
            // Rejects a null or empty name before any domain controller lookup is attempted.
            ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");

            return new LdapConnectionImpl(
                GetDirectoryIdentifier(domainName),
                credential);
        }

        /// <summary>
        /// Detects if exchange is installed for this forest
        /// </summary>
        /// <remarks>
        /// This function does not throw any exceptions in case if Exchange is not installed,
        /// accounts does not have permissions enouth to access Configuration NC or for other reasons.
        /// </remarks>
        private static bool DetectIfExchangeInstalled(string domainName,
            NetworkCredential credential, string configNamingContext)
        {
            try
            {
                // The forest name comes from the configuration naming context DN, so the
                // ignore-list check runs before any LDAP traffic.
                string forestName = Transform.ExtractDomainNameFromDN(new DN(configNamingContext));
                if (ExchangeConfigurationSettings.Instance.IsForestInIgnoreList(forestName))
                {
                    return false;
                }

                using (ILdapConnection connection = CreateConnection(domainName, credential))
                {
                    LdapSearchHelper searchHelper = new LdapSearchHelper(connection);
                    // The filter is "(objectCategory=msExchExchangeServer)", which matches every
                    // Exchange server object in the configuration partition.
                    string filter = string.Format(
                        CultureInfo.InvariantCulture, "({0}={1})",
                        "objectCategory",
                        "msExchExchangeServer");
                    SearchResultEntryCollection collection = searchHelper.FetchSubtree(
                        configNamingContext, filter, false,
                        "serialNumber");
                    foreach (SearchResultEntry entry in collection)
                    {
                        // Servers without a serialNumber are skipped instead of failing the
                        // detection.
                        string strVer = LdapSearchHelper.GetTextValue(entry, "serialNumber", false);
                        if (!string.IsNullOrEmpty(strVer))
                        {
                            IAdmVersion ver = ExchangeVersionHelper.ConvertSerialNumberToVersion(strVer);
                            Version allowedVersion = new Version(ver.Major, ver.Minor);
                            Version exchange65Version = new Version(6, 5);
                            // Example: a serial that converts to 8.0 gives Version(8,0), which is
                            // at least 6.5, so the method returns true; 6.0 does not qualify and
                            // the loop continues.
                            if (allowedVersion >= exchange65Version)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // The log entry names the domain, or Strings.NotAvailable when the name is null or
                // empty; the method then reports Exchange as not installed.
                string domain = String.IsNullOrEmpty(domainName) ? Strings.NotAvailable : domainName;
                Logger.Log(1308, domain,
                    new LogMessageOptions
                    {
                        Exception = ex
                    });

                return false;
            }
        }

        private static OnPremiseDomainInfrastructureInfo
            GetDomainInfrastructureInfo(DirectoryInfrastructureHelper helper)
        {
            // Gathers DC DNS names, trusts, the domain functional level and custom UPN suffixes
            // through one helper, so they all come from the same connection.
            ExceptionHelper.ThrowIfNull(helper, nameof(helper));

            List<string> dcDnsNames = helper.FetchDomainDCDnsNames();
            List<TrustedRelation> relations = helper.FetchTrustedRelations();
            ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM flevel = helper.DomainFunctionalLevel;
            string[] upnSuffixes = helper.FetchCustomUpnSuffixes();

            OnPremiseDomainInfrastructureInfo info = new OnPremiseDomainInfrastructureInfo(
                helper.DomainName, dcDnsNames, relations, flevel, upnSuffixes);
            return info;
        }

        private static List<TrustedRelation> FetchForestRelations(string rootDomainName, NetworkCredential credential)
        {
            try
            {
                // The forest root domain is reached through the port resolver, not through the
                // allowed-DC and SSL logic used by CreateConnection.
                NtdsDirectoryIdentifier identifier = DirectoryIdentifierPortResolver.Resolve(rootDomainName);

                using (ILdapConnection connection = new LdapConnectionImpl(identifier))
                {
                    // Binds explicitly with the chosen credential, which may be the root domain's
                    // own credential and not the caller's.
                    connection.Bind(credential);

                    DirectoryInfrastructureHelper helper = new DirectoryInfrastructureHelper(connection);
                    var relations = helper.FetchTrustedRelations().Filter(r => r.IsForestTrust);
                    // An empty trust list becomes null, so callers get null both when no forest
                    // trust exists and when reading trusts failed.
                    if (relations.IsNullOrEmpty())
                    {
                        relations = null;
                    }
                    return relations;
                }
            }
            catch (DirectoryException ex)
            {
                // A DirectoryException is rebuilt against the root domain name; GetForestInfo logs
                // and swallows only the COMException type.
                DirectoryErrorExceptionBuilder builder = new DirectoryErrorExceptionBuilder(ex, rootDomainName);
                throw builder.CreateException();
            }
        }

        #endregion
    }
}
