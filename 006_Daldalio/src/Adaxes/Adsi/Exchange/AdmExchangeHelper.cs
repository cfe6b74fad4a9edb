/*
 * Supplies the shared logic behind the Exchange object wrappers: it finds organizations, servers,
 * administrative groups, storage groups and databases by searching the directory for their object
 * classes, reads Exchange attributes with defaults for missing values, builds display names and
 * validates address formats. Every search goes through the private Search overloads, which build a
 * DirectorySearcher in the caller's client context and pipelined mode and bind each usable result
 * back into an object. Ancestor lookups walk the DN upward from a child until a bind yields the
 * wanted interface. Domain-wide lookups first skip domains that are not operating or whose forest
 * is ignored, then search from the Exchange container in that domain's configuration partition.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Daldalio.Adaxes.Adsi.Search;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.Directory;
    using Daldalio.Adaxes.Directory.Configuration;
    using Daldalio.Adaxes.Directory.Criteria;
    using Daldalio.Adaxes.Directory.Schema;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.DataTypes;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Interop.Adsi.Management;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.Ldap;

    internal static class AdmExchangeHelper
    {
        /// <summary>
        /// Matched against COMException.ErrorCode by the attribute readers below; on a match they
        /// return a default or, in GetObjectName, fall back to cn.
        /// </summary>
        private const int ErrorPropertyNotFound = -2147463155;
        /// <summary>
        /// Raised when a required value is absent: no TCP entry in networkAddress, or no
        /// serialNumber value.
        /// </summary>
        private const int ErrorPropertyNotSet = -2147463163;
        /// <summary>
        /// Converted through ComHresult.FromWin32. A bind failing with it during the organization
        /// walk is skipped, and both ancestor walks throw it when no match is found.
        /// </summary>
        private const int Win32ErrorNoSuchObject = 8240;
        /// <summary>
        /// Servers whose version major is below this value get class-only database searches; from
        /// this value upward, databases are matched by msExchOwningServer.
        /// </summary>
        private const int Exchange2010MajorVersion = 14;
        /// <summary>
        /// networkAddress entries are split on this character, and an entry whose first part equals
        /// ADSI_PROTSEQ_TCP, ignoring case, supplies the host name.
        /// </summary>
        private const char ADSI_EXCHANGE_NETWORK_ADDRESS_SEPARATOR = ':';
        private const string ADSI_PROTSEQ_TCP = "ncacn_ip_tcp";

        public static IAdmObjects GetExchangeOrganizations(IAdmObject configContainerObj)
        {
            Criteria criteria =
                new Criteria().AddType("msExchOrganizationContainer");

            return Search(configContainerObj, criteria);
        }
        public static IAdmObjects GetExchangeServers(IAdmObject searchBaseObj)
        {
            return Search(searchBaseObj, BuildExchangeServerCriteria());
        }
        /// <summary>
        /// Takes the value of the managed domain DN's Leaf as the domain name and returns an empty
        /// collection if that domain is ignored. Otherwise it searches for servers from the
        /// domain's Exchange configuration container, using the managed domain object's context and
        /// pipelined mode.
        /// </summary>
        public static IAdmObjects GetAvailableExchangeServersInDomain(IAdmManagedDomain admManagedDomain)
        {
            IAdmObject targetObj = (IAdmObject)admManagedDomain;
            DN domainDN = new DN(targetObj.ObjectInfo.Path.DN);
            string domainName = domainDN.Leaf.Value;
            if (AdmExchangeHelper.IsDomainIgnoredForExchangeOperations(domainName))
            {
                return new AdmObjects();
            }

            AdsPath path = AdmExchangeHelper.GetExchangeConfigurationContainerPath(domainName);
            return Search(targetObj, path, BuildExchangeServerCriteria());
        }
        /// <summary>
        /// Same flow as GetAvailableExchangeServersInDomain, but matches msExchAdminGroup objects.
        /// </summary>
        public static IAdmObjects GetAvailableAdminGroupsInDomain(IAdmManagedDomain managedDomain)
        {
            IAdmObject targetObj = (IAdmObject)managedDomain;
            DN domainDN = new DN(targetObj.ObjectInfo.Path.DN);
            string domainName = domainDN.Leaf.Value;
            if (AdmExchangeHelper.IsDomainIgnoredForExchangeOperations(domainName))
            {
                return new AdmObjects();
            }

            AdsPath path = AdmExchangeHelper.GetExchangeConfigurationContainerPath(domainName);
            return Search(targetObj, path, BuildAdminGroupCriteria());
        }
        public static IAdmObjects GetAdministrativeGroups(IAdmObject searchBaseObj)
        {
            return Search(searchBaseObj, BuildAdminGroupCriteria());
        }
        public static IAdmObjects GetStorageGroups(IAdmObject searchBaseObj)
        {
            Criteria criteria = new Criteria().AddType("msExchStorageGroup");

            return Search(searchBaseObj, criteria);
        }
        /// <summary>
        /// Mailbox (msExchPrivateMDB) and public (msExchPublicMDB) lookups share
        /// GetStorageDatabases and pass no name, so every database of the class is matched.
        /// </summary>
        public static IAdmObjects GetMailboxStorageDatabases(IAdmObject searchBaseObj)
        {
            return GetStorageDatabases(searchBaseObj, "msExchPrivateMDB", null);
        }
        public static IAdmObjects GetPublicStorageDatabases(IAdmObject searchBaseObj)
        {
            return GetStorageDatabases(searchBaseObj, "msExchPublicMDB", null);
        }
        public static string GetObjectName(IAdmObject obj)
        {
            // Prefers adminDisplayName. Only a failure with ErrorPropertyNotFound falls back to
            // cn; any other COM error propagates.
            try
            {
                return (string)((IADs)obj).Get("adminDisplayName");
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                if (exc.ErrorCode != ErrorPropertyNotFound)
                {
                    throw;
                }
            }

            return (string)((IADs)obj).Get("cn");
        }
        public static string BuildExchangeServerFullDisplayName(IAdmObject obj)
        {
            // Names and ancestor lookups use the non-pipelined form of the object.
            IAdmObject nonPipelinedObj = obj.AsNonPipelined();
            string serverName = GetObjectName(nonPipelinedObj);

            IAdmExchangeOrganization organization =
                (IAdmExchangeOrganization)GetExchangeOrganizationForObject(nonPipelinedObj);

            string orgName = organization.OrganizationName;
            string groupName = null;

            // When administrative groups are disabled, or the group name is null or empty, the
            // shorter "server (org)" format is used. For example, EX1 in Org1 with group AG1 gives
            // "EX1 (Org1\AG1)", and without a group it gives "EX1 (Org1)".
            if (organization.AdministrativeGroupsEnabled)
            {
                groupName = AdmExchangeHelper.GetExchangeAdminGroupOfServer(nonPipelinedObj).GroupName;
            }

            if (String.IsNullOrEmpty(groupName))
            {
                return String.Format(CultureInfo.CurrentCulture, "{0} ({1})", serverName, orgName);
            }

            return String.Format(CultureInfo.CurrentCulture, "{0} ({1}\\{2})", serverName, orgName, groupName);
        }

        /// <summary>
        /// Formats "org\group"; for example, Org1 and AG1 give "Org1\AG1".
        /// </summary>
        public static string BuildAdminGroupFullDisplayName(IAdmObject obj)
        {
            IAdmObject nonPipelinedObj = obj.AsNonPipelined();

            string groupName = GetObjectName(nonPipelinedObj);
            IAdmExchangeOrganization organization =
                (IAdmExchangeOrganization)GetExchangeOrganizationForObject(nonPipelinedObj);
            string orgName = organization.OrganizationName;

            return String.Format(CultureInfo.CurrentCulture, "{0}\\{1}", orgName, groupName);
        }
        public static bool IsOrganizationInMixedMode(IAdmObject organizationObj)
        {
            try
            {
                // A missing msExchMixedMode reads as false; other COM errors propagate.
                return (bool)((IADs)organizationObj).Get("msExchMixedMode");
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                if (exc.ErrorCode == ErrorPropertyNotFound)
                {
                    return false;
                }

                throw;
            }
        }
        public static int CalcNumberOfMailboxes(IAdmObject obj)
        {
            try
            {
                // Counts the homeMDBBL values read through AdsiHelper.GetRangeValue; a missing
                // attribute counts as 0 mailboxes.
                return AdsiHelper.GetRangeValue<string>(obj, "homeMDBBL").Length;
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                if (exc.ErrorCode == ErrorPropertyNotFound)
                {
                    return 0;
                }

                throw;
            }
        }

        public static bool AreAdminGroupsEnabledInOrganization(IAdmObject organizationObj)
        {
            try
            {
                // A missing msExchAdminGroupsEnabled reads as false, so the organization is
                // treated as having no administrative groups.
                return (bool)((IADs)organizationObj).Get("msExchAdminGroupsEnabled");
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                if (exc.ErrorCode == ErrorPropertyNotFound)
                {
                    return false;
                }

                throw;
            }
        }

        /// <summary>
        /// Indicates if administrative group is default group for newly created servers.
        /// </summary>
        public static bool IsAdminGroupDefault(IAdmObject adminGroupObj)
        {
            try
            {
                // A missing msExchDefaultAdminGroup reads as false.
                return (bool)((IADs)adminGroupObj).Get("msExchDefaultAdminGroup");
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                if (exc.ErrorCode == ErrorPropertyNotFound)
                {
                    return false;
                }

                throw;
            }
        }

        /// <summary>
        /// Retrieves the TCP network name of the given Exchange server.
        /// </summary>
        public static string GetExchangeServerFqdnName(IAdmObject serverObj)
        {
            // GetEx returns all networkAddress values, and the first entry with the TCP protocol
            // wins.
            object[] networkAddresses = (object[])((IADs)serverObj).GetEx("networkAddress");
            foreach (object addrObj in networkAddresses)
            {
                string addrStr = (string)addrObj;

                // Split cuts at every ':', so "ncacn_ip_tcp:srv1.corp.local" yields
                // srv1.corp.local. An entry with no ':' fails the length check and is skipped.
                string[] addrParts = addrStr.Split(ADSI_EXCHANGE_NETWORK_ADDRESS_SEPARATOR);
                if (addrParts.Length > 1
                    && String.Compare(addrParts[0], ADSI_PROTSEQ_TCP, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return addrParts[1];
                }
            }

            // If no entry uses TCP, the value is reported as not set.
            throw new ComExceptionBuilder(ErrorPropertyNotSet, null).CreateException();
        }

        public static IAdmVersion GetServerExchangeVersion(IAdmExchangeServer serverObj)
        {
            object[] values = (object[])((IADs)serverObj).GetEx("serialNumber");
            // Only the first serialNumber value is converted into a version; an empty list raises
            // the not-set error.
            if (values.Length < 1)
            {
                throw new ComExceptionBuilder(ErrorPropertyNotSet, null).CreateException();
            }

            return ExchangeVersionHelper.ConvertSerialNumberToVersion((string)values[0]);
        }

        public static IAdmExchangeServer GetOwningExchangeServer(IAdmObject storageDbObj)
        {
            // msExchOwningServer holds the server's DN. It is bound on the database's directory
            // server, in the database's client context and pipelined mode.
            string serverDN = (string)((IADs)storageDbObj).Get("msExchOwningServer");
            AdsPath serverPath = new AdsPath("Adaxes", storageDbObj.ObjectInfo.Path.Server, serverDN);
            return (IAdmExchangeServer)AdmObjectBinder.BindToObject(serverPath, storageDbObj.ObjectInfo.ClientContext, storageDbObj.Pipelined);
        }

        public static IAdmObject GetExchangeOrganizationForObject(IAdmObject obj)
        {
            // Starts at the parent and climbs one RDN at a time, stopping while more than one RDN
            // remains. Each ancestor is bound non-pipelined, and the first one implementing
            // IAdmExchangeOrganization is returned in the caller's pipelined mode. For example,
            // from CN=EX1,CN=Servers,CN=AG1,CN=Org1,CN=X the walk tries CN=Servers..., then
            // CN=AG1..., then CN=Org1...
            DN ancestorDN = obj.ObjectInfo.DN.Parent;
            while (ancestorDN.Rdns.Count > 1)
            {
                // The path names no server, unlike the administrative group walk below.
                AdsPath orgPath = new AdsPath("Adaxes", null, ancestorDN.ToString());
                try
                {
                    IAdmExchangeOrganization admOrganization =
                        AdmObjectBinder.BindToObject(orgPath, obj.ObjectInfo.ClientContext, false) as IAdmExchangeOrganization;
                    if (admOrganization != null)
                    {
                        IAdmObject organization = (IAdmObject)admOrganization;
                        return obj.Pipelined ? organization.AsPipelined() : organization.AsNonPipelined();
                    }
                }
                catch (System.Runtime.InteropServices.COMException exc)
                {
                    // An ancestor that cannot be bound with no-such-object is skipped; any other
                    // bind error propagates.
                    if (exc.ErrorCode != Interop.ComHresult.FromWin32(Win32ErrorNoSuchObject))
                    {
                        throw;
                    }
                }

                ancestorDN = ancestorDN.Parent;
            }

            // Reaching a one-RDN DN without a match raises the no-such-object HRESULT.
            throw new ComExceptionBuilder(Interop.ComHresult.FromWin32(Win32ErrorNoSuchObject), null).CreateException();
        }
        public static IAdmExchangeAdministrativeGroup GetExchangeAdminGroupOfServer(IAdmObject server)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            // Same upward walk as GetExchangeOrganizationForObject, but it binds on the server
            // object's own directory server and catches no bind errors, so a failing ancestor
            // aborts the walk.
            DN groupDN = server.ObjectInfo.DN.Parent;
            while (groupDN.Rdns.Count > 1)
            {
                AdsPath groupPath = new AdsPath("Adaxes", server.ObjectInfo.Path.Server, groupDN.ToString());
                IAdmExchangeAdministrativeGroup admGroup =
                    AdmObjectBinder.BindToObject(groupPath, server.ObjectInfo.ClientContext, false) as IAdmExchangeAdministrativeGroup;

                if (admGroup != null)
                {
                    IAdmObject group = (IAdmObject)admGroup;
                    return server.Pipelined ? (IAdmExchangeAdministrativeGroup)group.AsPipelined()
                                            : (IAdmExchangeAdministrativeGroup)group.AsNonPipelined();
                }

                groupDN = groupDN.Parent;
            }

            throw new ComExceptionBuilder(Interop.ComHresult.FromWin32(Win32ErrorNoSuchObject), null).CreateException();
        }
        public static AdsPath GetExchangeConfigurationContainerPath(string domainName)
        {
            // Starts from the configuration naming context in the RootDSE of the domain's
            // on-premise server info, adds the Services and then the Microsoft Exchange leaves,
            // and returns the result as a path for that domain.
            var serverInfo = ServerInfoFactory.GetOnPremiseServerInfo(domainName);
            DN configContainerDN = new DN(serverInfo.RootDse.ConfigurationNamingContext);
            configContainerDN.AddLeaf("CN=Services");
            configContainerDN.AddLeaf("CN=Microsoft Exchange");
            return new AdsPath(domainName, configContainerDN.ToString());
        }

        public static void ValidateX400Address(string x400Address)
        {
            IList<string> x400Parts;
            // Only the success flag is used: the parsed parts are discarded, and a failure raises
            // FormatException built from the localized template.
            if (!X400AddressParser.TryParse(x400Address, out x400Parts))
            {
                throw new FormatException(
                    String.Format(
                        CultureInfo.CurrentCulture,
                        Adaxes.Resources.Strings.ErrorInvalidX400AddressTemplate,
                        x400Address));
            }
        }

        public static void ValidateSmtpAddress(string smtpAddress)
        {
            Regex smtpMatcher = new Regex(@"^[a-zA-Z0-9_.%\-\+]+@([a-zA-Z0-9_\-]+\.)+[a-zA-Z0-9_\-]+$", RegexOptions.IgnoreCase);
            if (!smtpMatcher.IsMatch(smtpAddress))
            {
                throw new FormatException(
                    String.Format(
                        CultureInfo.CurrentCulture,
                        Adaxes.Resources.Strings.ErrorInvalidSmtpAddressTemplate,
                        smtpAddress));
            }
        }

        public static long GetLargeIntegerValue(IAdmObject admObject, string attributeName)
        {
            // Returns 0 when the value comes back null; otherwise it converts the IADsLargeInteger
            // to Int64.
            IADsLargeInteger attrValue = AdsiHelper.GetAttributeValue<IADsLargeInteger>(admObject, attributeName, null, false);
            long longValue = 0;
            if (attrValue != null)
            {
                longValue = AdsLargeInteger.ToInt64(attrValue);
            }

            return longValue;
        }

        public static void RemoveExchangeAttributes(IAdmObject obj)
        {
            // Clears the predefined Exchange property set and then commits with SetInfo, so all
            // the resets are written in one save.
            ResetObjectProperties(obj, ExchangePropertySets.PropertiesToResetOnRemoveExchangeProps, null);
            ((IADs)obj).SetInfo();
        }

        public static void ResetObjectProperties(IAdmObject obj, IEnumerable<string> propsToReset, HashSet<string> keepProps)
        {
            // Collects every attribute the object's class has in the schema of its forest. Listed
            // names outside that set, and names in keepProps, are left alone; a null keepProps
            // keeps nothing. Nothing is saved here, so callers must call SetInfo.
            ISet<string> classAttrs = ServiceDirectorySchemaProvider.Schema.GetQueries(obj.ObjectInfo.GetServerInfo().ForestName).
                CollectAttributes(((IADs)obj).Class, QueryAttributeOptions.GetEverything);

            foreach (string attrName in propsToReset)
            {
                if (keepProps != null && keepProps.Contains(attrName))
                {
                    continue;
                }

                if (classAttrs.Contains(attrName))
                {
                    ((IADs)obj).Put(attrName, null);
                }
            }
        }

        public static AdmSearchResult SearchLinkedMailbox(IAdmObject masterAccount, params string[] attributesToLoad)
        {
            // Returns null for accounts that are not IExchangeRecipient; otherwise it delegates to
            // FindLinkedMailbox with the requested attributes.
            IExchangeRecipient masterRecipient = masterAccount as IExchangeRecipient;
            if (masterRecipient == null)
            {
                return null;
            }

            return masterRecipient.FindLinkedMailbox(attributesToLoad);
        }
        /// <summary>
        /// Indicates of the domain with given name is ignoring for Exchange specific operations
        /// </summary>
        /// <param name="domainName">Name of the Active Directory managed domain.</param>
        /// <returns><c>true</c> if the domain is ignored for Exchange specific operations; otherwise <c>false</c></returns>
        private static bool IsDomainIgnoredForExchangeOperations(string domainName)
        {
            ManagedDomain domain = ManagedDomainServices.GetManagedDomain(domainName);
            // Domains that are not operating are ignored.
            if (!domain.Status.IsOperating)
            {
                return true;
            }

            try
            {
                return ExchangeConfigurationSettings.Instance.IsForestInIgnoreList(domain.ForestName);
            }
            catch (InvalidOperationException)
            {
                // If reading the forest ignore list throws InvalidOperationException, the domain
                // is treated as not ignored.
                return false;
            }
        }

        /// <summary>
        /// Searches beneath the object's own path.
        /// </summary>
        private static IAdmObjects Search(IAdmObject searchBase, Criteria criteria)
        {
            return Search(searchBase, searchBase.ObjectInfo.Path, criteria);
        }

        private static IAdmObjects Search(IAdmObject obj, AdsPath basePath, Criteria criteria)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // The searcher runs in the caller's client context and pipelined mode, loads
            // objectClass, objectGuid and adminDisplayName, and recovers DNs through the object.
            DirectorySearcher searcher = DirectorySearcherBuilder.Default(
                obj.ObjectInfo.ClientContext,
                obj.Pipelined,
                basePath
                ).
                DNRecover(new AdmObjectDNRecover(obj)).
                AddPropertiesToLoad("objectClass",
                                    "objectGuid",
                                    "adminDisplayName").
                Criteria(criteria).
                Build();

            AdmObjects objs = new AdmObjects();
            foreach (AdmSearchResult entry in searcher)
            {
                // Results lacking objectClass or objectGuid are dropped; the rest are bound in the
                // same context and mode.
                if (entry.Properties.Contains("objectClass") &&
                    entry.Properties.Contains("objectGuid"))
                {
                    objs.Add(AdmObjectBinder.BindToObject(entry, obj.ObjectInfo.ClientContext, obj.Pipelined));
                }
            }

            return objs;
        }

        private static IAdmObjects GetStorageDatabases(IAdmObject searchBaseObj, string databaseObjectType, string databaseName)
        {
            IAdmExchangeServer server = searchBaseObj as IAdmExchangeServer;
            // A search base that is not a server is searched by class, and so is a server whose
            // version major is below 14 (for example 8). Because of the short-circuit ||,
            // GetExchangeVersion is called only for servers.
            if (server == null || server.GetExchangeVersion().Major < Exchange2010MajorVersion)
            {
                Criteria criteriaPre2007 = null;
                if (!String.IsNullOrEmpty(databaseName))
                {
                    // With a name, cn must equal it; the search runs beneath the search base
                    // itself.
                    criteriaPre2007 = Criteria.Create("cn", new string[] { databaseName }, databaseObjectType);
                }
                else
                {
                    criteriaPre2007 = new Criteria().AddType(databaseObjectType);
                }

                return Search(searchBaseObj, criteriaPre2007);
            }

            Criteria criteria;
            if (!String.IsNullOrEmpty(databaseName))
            {

                // For version 14 and up with a name, both msExchOwningServer equal to the server's
                // DN and cn equal to the name must match (And).
                criteria = new Criteria(new Dictionary<string, CompoundCriteriaItem>
                {
                    {
                        databaseObjectType,
                            new CompoundCriteriaItem
                            {
                                LogicalOperator = LogicalOperator.And,
                                Items =
                                {
                                    new SimpleCriteriaItem
                                    {
                                        Property = "msExchOwningServer",
                                        Operator = "eq",
                                        Values = { searchBaseObj.ObjectInfo.DN }
                                    },
                                    new SimpleCriteriaItem
                                    {
                                        Property = "cn",
                                        Operator = "eq",
                                        Values = { databaseName }
                                    }
                                }
                            }
                            
                    }
                });
            }
            else
            {
                // With no name, every database of the class owned by this server matches.
                criteria = Criteria.Create(
                    "msExchOwningServer", new[] { searchBaseObj.ObjectInfo.DN }, databaseObjectType);
            }
            // The search starts at the organization above the server rather than at the server
            // itself.
            return Search(AdmExchangeHelper.GetExchangeOrganizationForObject(searchBaseObj), criteria);
        }
        private static Criteria BuildExchangeServerCriteria()
        {
            Criteria criteria = new Criteria().AddType("msExchExchangeServer");

            return criteria;
        }
        private static Criteria BuildAdminGroupCriteria()
        {
            Criteria criteria = new Criteria().AddType("msExchAdminGroup");

            return criteria;
        }
    }
}
