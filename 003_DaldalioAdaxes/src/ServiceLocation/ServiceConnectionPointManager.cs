using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Globalization;
using System.DirectoryServices.Protocols;
using System.Collections.ObjectModel;
using System.Net;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.ServiceLocation
{
    #region ServiceConnectionPointManager Class

    /// <summary>
    /// The class provides management functionality for <see cref="ServiceConnectionPoint">ServiceConnectionPoint</see> class instances.
    /// </summary>
    /// <remarks>
    /// Following on-line resources contain information about Service Connection Point usage:
    /// <para>
    /// <list type="bullet">
    /// <item>Service Publication and Service Connection Points, Understanding Service Publication and Service Connection Point (SCP) Objects, http://technet2.microsoft.com/WindowsServer/en/Library/e1d44a23-b05c-440e-9555-2eefb0f1e9121033.mspx?mfr=true</item>
    /// <item>Creating SCP Objects, Understanding Service Publication and Service Connection Point (SCP) Objects, http://technet2.microsoft.com/WindowsServer/en/Library/2d13e429-9acd-46f8-ac10-8783c041e33d1033.mspx?mfr=true</item>
    /// <item>Service Startup and Client Logon, Understanding Service Publication and Service Connection Point (SCP) Objects, http://technet2.microsoft.com/WindowsServer/en/Library/8b585aae-e237-42b1-8ef7-b8af9de7c7271033.mspx?mfr=true</item>
    /// <item>Service Connection Point (Windows), http://msdn2.microsoft.com/en-us/library/ms679610(VS.85).aspx</item>
    /// <item>Service Advertising and Discovery, http://technet2.microsoft.com/WindowsServer/en/Library/df7f73bf-5f68-4907-8c5a-75f9685cb6181033.mspx?mfr=true</item>
    /// </list>
    /// </para>
    /// </remarks>
    class ServiceConnectionPointManager : IDisposable
    {
        #region Public methods

        /// <summary>
        /// Initializes new instance of the <see cref="ServiceConnectionPointManager">ServiceConnectionPointManager</see> class.
        /// </summary>
        /// <param name="connection">
        /// The LDAP connection.
        /// </param>
        /// <param name="takeOwnership">
        /// If TRUE the <see cref="LdapConnection.Dispose">Dispose</see> method of the <paramref name="connection"/> 
        /// will be called during destruction of the <see cref="ServiceConnectionPointManager">ServiceConnectionPointManager</see> object.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="connection"/> is null.
        /// </exception>
        public ServiceConnectionPointManager(LdapConnection connection, bool takeOwnership)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            this.connection = connection;
            // Only when takeOwnership is true does Dispose release the connection.
            connectionOwner = takeOwnership;
        }

        /// <summary>
        /// Initializes new instance of the <see cref="ServiceConnectionPointManager">ServiceConnectionPointManager</see> class with specified options.
        /// </summary>
        /// <param name="directoryId">
        /// The directory.
        /// </param>
        /// <param name="credential">
        /// The credential used for authentication.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="directoryId"/> is null.
        /// </exception>		
        public ServiceConnectionPointManager(LdapDirectoryIdentifier directoryId, NetworkCredential credential,
            LocatorFlags locatorFlags = LocatorFlags.None)
        {
            if (directoryId == null)
            {
                throw new ArgumentNullException("directoryId");
            }

            // Referral chasing is turned off, so results come only from the server this connection
            // is bound to.
            var connBuilder = new LdapConnectionBuilder(directoryId, credential).ReferralChasing(ReferralChasingOptions.None);

            if (locatorFlags != LocatorFlags.None)
            {
                connBuilder.LocatorFlag(locatorFlags);
            }

            this.connection = connBuilder.Build();
            // This constructor builds the connection itself, so it always owns and disposes it.
            connectionOwner = true;
        }

        private SearchResultEntry RootDse
        {
            get
            {
                // The root DSE is read once and cached for the life of the manager.
                if (rootDse == null)
                {
                    var helper = new LdapSearchHelper(connection);
                    rootDse = helper.FetchSingleEntry(string.Empty, true);
                }

                return rootDse;
            }
        }

        private bool IsGlobalCatalogConnection
        {
            get
            {
                var directoryIdentifier = (LdapDirectoryIdentifier)connection.Directory;
                // Only the first configured server is checked; ports 3268 and 3269 are the global
                // catalog ports, plain and over SSL.
                string server = directoryIdentifier.Servers[0];

                return server.EndsWith(":" + 3268, StringComparison.Ordinal) || server.EndsWith(":" + 3269, StringComparison.Ordinal);
            }
        }

        private bool IsTargetServerWindows2003
        {
            get
            {
                DirectoryAttribute attribute = RootDse.Attributes["supportedCapabilities"];
                if (attribute == null)
                {
                    // 82 is the LDAP local error code, raised when the root DSE lacks
                    // supportedCapabilities.
                    throw new LdapException(LdapLocalError);
                }

                // Checking for presence of the Windows Server 2003 Active Directory capability
                return attribute.Contains("1.2.840.113556.1.4.1670");
            }
        }
        /// <summary>
        /// Creates the <see cref="ServiceConnectionPoint">ServiceConnectionPoint</see> object in the specified location.
        /// </summary>
        public void Create(ServiceConnectionPoint scp, ServiceConnectionPointLocation location)
        {
            ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());

            if (scp == null)
            {
                throw new ArgumentNullException("scp");
            }

            try
            {
                // Sets the DN on the caller's object before the add is sent, so it remains set
                // even if the add fails.
                scp.DistinguishedName = CreateDistinguishedName(scp.CommonName, location);

                // Passes whether the server supports the Windows Server 2003 capability so the add
                // request can be built to match it.
                var addRequest = scp.ToAddRequest(IsTargetServerWindows2003);

                connection.SendRequest(addRequest);

                var ldapHelper = new LdapSearchHelper(connection);
                // The GUID is assigned by the directory on creation and must be read back; Update
                // later finds the object by it.
                var guid = ldapHelper.GetBinaryValue(scp.DistinguishedName, "objectGuid", true);
                scp.Guid = new Guid(guid);
            }
            catch (DirectoryException ex)
            {
                throw new ServiceConnectionPointException(string.Format(CultureInfo.CurrentCulture,
                    ServiceLocationStrings.ErrorCantCreateScpTemplate, ex.Message), ex);
            }
        }

        public ServiceConnectionPoint Find(ServiceConnectionPointLocation location, Guid serviceInstanceId)
        {
            // An instance is found by a keyword built from its identifier; with several matches
            // the most recently changed one is returned, because Find sorts newest first.
            var keywords = new[] { KeywordsProcessor.Assemble("Instance.Id", ServiceConnectionPoint.ConvertGuidToString(serviceInstanceId)) };

            var scps = Find(location,  keywords);

            return scps.Count == 0 ? null : scps[0];
        }

        /// <summary>
        /// Finds a <see cref="ServiceConnectionPoint">ServiceConnectionPoint</see> instance in AD.
        /// </summary>
        /// <param name="guid">Uniquely identifies a target SCP.</param>
        /// <returns>
        /// The found instance of <see cref="ServiceConnectionPoint">ServiceConnectionPoint</see> class that represents 
        /// a Service Connection Point object. Null if an object has not been found in AD.
        /// </returns>
        public ServiceConnectionPoint Find(Guid guid)
        {
            ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());

            try
            {
                // Searches using the extended DN form <GUID=...> in hyphenated "D" format.
                string searchGuidFilter = "<GUID=" + guid.ToString("D") + ">";

                var ldapHelper = new LdapSearchHelper(connection);
                var coll = ldapHelper.FetchSubtree(searchGuidFilter, null, false);

                if (coll != null && coll.Count != 0)
                {
                    return CreateScpFromSearchResultEntry(coll[0]);
                }

                return null;
            }
            catch (DirectoryException ex)
            {
                throw new ServiceConnectionPointException(
                    new DirectoryErrorExceptionBuilder(ex, connection).CreateException().Message, ex
                );
            }
        }

        /// <summary>
        /// Finds the <see cref="ServiceConnectionPoint">ServiceConnectionPoint</see> instances in AD.
        /// </summary>
        /// <param name="location">Container where a target SCP is maintained.</param> 
        /// <param name="keywords">
        /// A semicolon-separated list of words that uniquely identifies the service.
        /// This list is used as a filter for searching and an SCP object is returned in an output list
        /// only if all strings exist at the time of the publication.
        /// </param> 
        /// <returns>
        /// ReadOnlyCollection is sorted by time when the instances of <see cref="ServiceConnectionPoint">ServiceConnectionPoint</see> class have been changed at last time.
        /// Collection is read-only and always contains at least 0 elements.
        /// </returns>
        public IList<ServiceConnectionPoint> Find(ServiceConnectionPointLocation location, ICollection<string> keywords)
        {
            ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());
            ExceptionHelper.ThrowIfNullOrEmpty(keywords, "keywords");

            string dn;
            if (location == ServiceConnectionPointLocation.ComputerObject)
            {
                dn = SafeNativeMethods.GetComputerName(ExtendedNameFormat.FullyQualifiedDN);
            }
            else
            {
                // Any location other than the local computer searches the whole LostAndFound
                // container, not only the product subfolder used on creation.
                dn = WellKnownObjects.GetWellKnownObjectDN(connection, LostAndFoundContainerGuid);
            }

            return Find(dn, keywords);
        }

        /// <summary>
        /// Finds the <see cref="ServiceConnectionPoint">ServiceConnectionPoint</see> instances in AD.
        /// </summary>
        /// <param name="keywords">
        /// A semicolon-separated list of words that uniquely identifies the service.
        /// This list is used as a filter for searching; an SCP object is returned in an output list
        /// only if all strings exist at the time of the publication.
        /// </param> 
        /// <returns>
        /// ReadOnlyCollection is sorted by time when the instances of <see cref="ServiceConnectionPoint">ServiceConnectionPoint</see> class have been changed at last time.
        /// Collection is read-only and always contains at least 0 elements.
        /// </returns>
        public IList<ServiceConnectionPoint> Find(ICollection<string> keywords)
        {
            ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());
            ExceptionHelper.ThrowIfNullOrEmpty(keywords, "keywords");

            try
            {
                var ldapHelper = new LdapSearchHelper(connection);

                string dn;
                if (IsGlobalCatalogConnection)
                {
                    // An empty base DN over the global catalog searches every partition the
                    // catalog covers.
                    dn = string.Empty;
                }
                else
                {
                    dn = ldapHelper.GetTextValue(string.Empty, "defaultNamingContext", true);
                }

                return Find(dn, keywords);
            }
            catch (DirectoryException ex)
            {
                throw new ServiceConnectionPointException(
                    new DirectoryErrorExceptionBuilder(ex, connection).CreateException().Message, ex
                );
            }
        }

        static readonly Comparison<ServiceConnectionPoint> compareScpByWhenChangedDesc = CompareScpByWhenChangedDesc;
        static int CompareScpByWhenChangedDesc(ServiceConnectionPoint x, ServiceConnectionPoint y)
        {
            // Arguments are reversed so the newest WhenChanged sorts first.
            return y.WhenChanged.CompareTo(x.WhenChanged);
        }

        /// <summary>
        /// Remove <see cref="ServiceConnectionPoint">ServiceConnectionPoint</see> instance from AD.
        /// </summary>
        public void Remove(string distinguishedName)
        {
            ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());
            ExceptionHelper.ThrowIfNullOrEmpty(distinguishedName, "distinguishedName");

            try
            {
                // Keywords are deleted first and failure is ignored, so the object delete is still
                // tried.
                try
                {
                    // if there are no keywords to delete - exception will be thrown
                    var deleteKeywords = new ModifyRequest(distinguishedName, DirectoryAttributeOperation.Delete, "keywords");

                    connection.SendRequest(deleteKeywords);
                }
                catch (DirectoryException)
                {
                    // do nothing but try to delete SCP
                }

                var deleteScp = new DeleteRequest(distinguishedName);
                connection.SendRequest(deleteScp);
            }
            catch (DirectoryException ex)
            {
                // Failures of the delete are logged and not rethrown, so callers cannot tell
                // whether removal succeeded.
                Logger.Log(LogMessagesAdsi.ErrorCantRemoveScp, ex.Message);
            }
        }

        public void Update(ServiceConnectionPoint scp)
        {
            ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());

            if (scp == null)
            {
                throw new ArgumentNullException("scp");
            }

            ServiceConnectionPoint oldScp = Find(scp.Guid);
            if (oldScp == null)
            {
                throw new ServiceConnectionPointException(ServiceLocationStrings.ErrorCantFindScpTemplate);
            }

            // Equal SCPs need no round trip, so Update does nothing.
            var comparer = ServiceConnectionPointComparer.GetComparer(ServiceConnectionPointCompareOptions.Default);
            if (comparer.Equals(oldScp, scp))
            {
                return;
            }

            try
            {
                DirectoryRequest request = comparer.CreateModifyRequest(oldScp, scp);
                // Attributes are modified under the old DN before the rename, because the request
                // targets that DN.
                connection.SendRequest(request);

                if (!StringComparer.OrdinalIgnoreCase.Equals(oldScp.CommonName, scp.CommonName))
                {
                    // The new common name is not escaped here, unlike CreateCommonNameDN.
                    request = new ModifyDNRequest(oldScp.DistinguishedName, null, "cn=" + scp.CommonName);
                    connection.SendRequest(request);
                }
            }
            catch (DirectoryException ex)
            {
                // The original exception is not attached as inner exception.
                throw new ServiceConnectionPointException(
                    string.Format(CultureInfo.CurrentCulture, ServiceLocationStrings.ErrorCantUpdateScpTemplate, ex.Message));
            }
        }

        internal string CreateDistinguishedName(string commonName, ServiceConnectionPointLocation location)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(commonName, "commonName");

            // Relies on the enum values forming a contiguous range from LocalComputer to
            // Direcotry.
            if (location < ServiceConnectionPointLocation.ComputerObject || location > ServiceConnectionPointLocation.DomainSystemContainer)
            {
                throw new InvalidEnumArgumentException("location", (int)location, typeof(ServiceConnectionPointLocation));
            }

            string parentDN = GetContainerDistinguishedName(location);

            return CreateCommonNameDN(commonName, parentDN);
        }

        internal IList<ServiceConnectionPoint> Find(string baseDN, ICollection<string> keywords)
        {
            ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());
            ExceptionHelper.ThrowIfNullOrEmpty(keywords, "keywords");

            try
            {
                StringBuilder filter = new StringBuilder();

                filter.Append("(&");
                filter.Append(Ldap.FilterBuilder.Create("objectCategory", "serviceConnectionPoint"));
                // serviceClassName is left out of the filter for global catalog connections.
                if (!IsGlobalCatalogConnection)
                {
                    filter.Append(Ldap.FilterBuilder.Create("serviceClassName", "Adaxes"));
                }
                // Keywords are ANDed, so an SCP is returned only when it has every keyword.
                foreach (string keyword in keywords)
                {
                    filter.Append(Ldap.FilterBuilder.Create("keywords", keyword));
                }
                filter.Append(")");

                var searchHelper = new LdapSearchHelper(connection);
                SearchResultEntryCollection coll = searchHelper.FetchSubtree(baseDN, filter.ToString(), false);

                if (coll != null && coll.Count != 0)
                {
                    List<ServiceConnectionPoint> retVal = new List<ServiceConnectionPoint>(coll.Count);

                    for (int i = 0; i < coll.Count; i++)
                    {
                        ServiceConnectionPoint scp = CreateScpFromSearchResultEntry(coll[i]);
                        // Entries that fail to convert are logged and skipped, so the result may
                        // be shorter than the search result.
                        if (scp != null)
                        {
                            retVal.Add(scp);
                        }
                    }
                    retVal.Sort(compareScpByWhenChangedDesc);

                    return retVal.AsReadOnly();
                }

                // An empty read-only list is returned instead of null when nothing matches.
                return new ReadOnlyCollection<ServiceConnectionPoint>(new ServiceConnectionPoint[0]);
            }
            catch (DirectoryException ex)
            {
                throw new ServiceConnectionPointException(
                    new DirectoryErrorExceptionBuilder(ex, connection).CreateException().Message, ex
                );
            }
        }
        #endregion Public methods

        #region Private methods

        private static string CreateCommonNameDN(string containerName, string parentDN)
        {
            // The common name is escaped so commas and other special characters stay inside the
            // RDN.
            return "cn=" + Rdn.EscapeAttributeValue(containerName) + "," + parentDN;
        }

        private static ServiceConnectionPoint CreateScpFromSearchResultEntry(SearchResultEntry entry)
        {
            try
            {
                return new ServiceConnectionPoint(entry);
            }
            catch (Exception ex)
            {
                Logger.Log(LogMessagesAdsi.ErrorParseScp, entry.DistinguishedName, new LogMessageOptions { Exception = ex });
                return null;
            }
        }

        private void EnsureContainerExists(string distinguishedName)
        {
            bool exists = true;

            // Check existence of parent container
            try
            {
                var searchHelper = new LdapSearchHelper(connection);
                // "1.1" requests no attributes; only whether the object exists matters.
                searchHelper.FetchSingleEntry(distinguishedName, true, "1.1");
            }
            catch (DirectoryOperationException ex)
            {
                // Only NoSuchObject means the container is missing; any other error propagates.
                if (ex.Response.ResultCode == ResultCode.NoSuchObject)
                {
                    exists = false;
                }
                else
                {
                    throw;
                }
            }

            if (!exists)
            {
                AddRequest addRequest = new AddRequest();
                addRequest.DistinguishedName = distinguishedName;

                addRequest.Attributes.Add(new DirectoryAttribute("objectClass", "top", "container"));

                // Checking then adding can race with another creator, and an add conflict then
                // surfaces as a DirectoryException.
                connection.SendRequest(addRequest);
            }
        }

        /// <summary>
        /// Retrieves DN of target container that stores service connection point objects
        /// </summary>
        private string GetContainerDistinguishedName(ServiceConnectionPointLocation location)
        {
            // For the local computer location the computer object itself is the container.
            // Otherwise the container is the product folder inside the company folder of the LostAndFound container.

            if (location == ServiceConnectionPointLocation.ComputerObject)
            {
                return SafeNativeMethods.GetComputerName(ExtendedNameFormat.FullyQualifiedDN);
            }

            try
            {
                string lostAndFoundDN = WellKnownObjects.GetWellKnownObjectDN(connection, LostAndFoundContainerGuid);

                string dn = CreateCommonNameDN(AdaxesEnvironment.CompanyName, lostAndFoundDN);
                // The company container must exist before the product container can be created
                // under it.
                EnsureContainerExists(dn);

                dn = CreateCommonNameDN(AdaxesEnvironment.ProductName, dn);
                EnsureContainerExists(dn);

                return dn;
            }
            catch (DirectoryException ex)
            {
                throw new ServiceConnectionPointException(
                    new DirectoryErrorExceptionBuilder(ex, connection).CreateException().Message, ex
                );
            }
        }
        #endregion Private methods

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Members


        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Set before releasing the connection so repeated Dispose calls do nothing.
                disposed = true;

                if (connection != null)
                {

                    if (connectionOwner)
                    {
                        connection.Dispose();
                    }

                    // Cleared even when not owned, so this manager stops using a connection its
                    // caller still holds.
                    connection = null;
                }
            }
        }

        private const int LdapLocalError = 82;

        /// <summary>
        /// Well-known object GUID resolved through the directory to the LostAndFound container DN.
        /// </summary>
        private const string LostAndFoundContainerGuid = "ab1d30f3768811d1aded00c04fd8d5cd";

        private LdapConnection connection;

        private SearchResultEntry rootDse;

        private readonly bool connectionOwner;

        private bool disposed;
    }
    #endregion ServiceConnectionPointManager Class
}
