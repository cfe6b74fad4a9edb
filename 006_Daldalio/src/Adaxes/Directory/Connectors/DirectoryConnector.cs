/*
 * Forms the shared base for directory connectors. Subclasses supply the directory-specific
 * operations and a factory for each of six helper objects, and this class builds each helper
 * lazily on first use and exposes it both as its typed class and through IDirectoryConnector.
 * Reads share one search path: BuildSearcher presets a searcher bound to this connector, GetObject
 * returns the single entry at a path, and GetPropertyValue and GetPropertyValues fetch attribute
 * values. GetPropertyValues pages multi-valued attributes in blocks of 1000 using ranged attribute
 * names. The operation context flows into every search, carrying DN recovery and client context,
 * and also supplies the optional callback used for execution-log messages.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Directory.Connectors
{
    /// <summary>
    /// The generic parameters let each subclass expose its own concrete helper types through the
    /// typed properties, while the interface properties hand out the same instances as their
    /// interface types.
    /// </summary>
    internal abstract class DirectoryConnector<TDirectoryQueries, TGroupOperations, TDomainManager, TUserOperations, TManagedByOperations, TExchangeOperations>
        : IDirectoryConnector
        where TDirectoryQueries : IDirectoryConnectorQueries
        where TGroupOperations : IDirectoryConnectorGroupOperations
        where TDomainManager : IDirectoryConnectorDomainManager
        where TUserOperations : IDirectoryConnectorUserOperations
        where TManagedByOperations: IDirectoryConnectorManagedByOperations
        where TExchangeOperations : IDirectoryConnectorExchangeOperations
    {
        public abstract DirectoryType DirectoryType { get; }

        public abstract IDirectorySchema GetDirectorySchema(string forestName);

        /// <summary>
        /// Each of these six fields backs one lazily created helper: it stays null until its
        /// property is first read, then holds what the matching Create factory returned and is
        /// reused on every later read.
        /// </summary>
        private TDirectoryQueries queries;

        private TGroupOperations groupOperations;

        private TDomainManager domainManager;

        private TUserOperations userOperations;

        private TManagedByOperations managedByOperations;

        private TExchangeOperations exchangeOperations;

        public abstract IDirectoryServerInfo GetServerInfo(string server);

        public abstract string GetGetPreferredDomainController(string server, bool doNotIncludePort);

        public abstract CreateDirectoryObjectResult CreateObject(AdsPath objectPath, IReadOnlyCollection<PropertyModification> properties,
            DirectoryConnectorOperationContext context);

        public abstract void ModifyObject(AdsPath objectPath, IReadOnlyCollection<PropertyModification> properties,
            DirectoryConnectorOperationContext context);

        public TDirectoryQueries Queries
        {
            get
            {
                // A null result from the factory is not kept, so the factory runs again on the
                // next read.
                if (queries == null)
                {
                    queries = CreateDirectoryQueries();
                }
                return queries;
            }
        }

        /// <summary>
        /// Returns the same lazily created instance as the typed property, so interface callers and
        /// subclass callers share one helper.
        /// </summary>
        IDirectoryConnectorQueries IDirectoryConnector.Queries
        {
            get
            {
                return Queries;
            }
        }

        public TGroupOperations GroupOperations
        {
            get
            {
                if (groupOperations == null)
                {
                    groupOperations = CreateGroupOperations();
                }
                return groupOperations;
            }
        }

        IDirectoryConnectorGroupOperations IDirectoryConnector.GroupOperations
        {
            get
            {
                return GroupOperations;
            }
        }

        public TUserOperations UserOperations
        {
            get
            {
                if (userOperations == null)
                {
                    userOperations = CreateUserOperations();
                }
                return userOperations;
            }
        }

        IDirectoryConnectorUserOperations IDirectoryConnector.UserOperations
        {
            get
            {
                return UserOperations;
            }
        }

        public TManagedByOperations ManagedByOperations
        {
            get
            {
                if (managedByOperations == null)
                {
                    managedByOperations = this.CreateManagedByOperations();
                }
                return managedByOperations;
            }
        }

        IDirectoryConnectorManagedByOperations IDirectoryConnector.ManagedByOperations
        {
            get
            {
                return this.ManagedByOperations;
            }
        }

        public TExchangeOperations ExchangeOperations
        {
            get
            {
                if (exchangeOperations == null)
                {
                    exchangeOperations = this.CreateExchangeOperations();
                }
                return exchangeOperations;
            }
        }

        IDirectoryConnectorExchangeOperations IDirectoryConnector.ExchangeOperations
        {
            get
            {
                return this.ExchangeOperations;
            }
        }

        public TDomainManager DomainManager
        {
            get
            {
                if (domainManager == null)
                {
                    domainManager = CreateDomainManager();
                }
                return domainManager;
            }
        }

        IDirectoryConnectorDomainManager IDirectoryConnector.DomainManager
        {
            get
            {
                return DomainManager;
            }
        }

        public abstract void DeleteObject(AdsPath objectPath, bool deleteAsSubtree,
            DirectoryConnectorOperationContext context);

        public abstract bool ComparePropertyValue(AdsPath objectPath, string propertyName, object value,
            DirectoryConnectorOperationContext context);

        public abstract AdsPath MoveObject(AdsPath objectPath, AdsPath newContainerPath, string newRdn,
            DirectoryConnectorOperationContext context);

        public abstract AdsPath RestoreDeletedObject(AdsPath objectPath, AdsPath restoreContainerPath, string newRdn,
            DirectoryConnectorOperationContext context);

        public abstract ISearchResultSource CreateSearchResultSource(AdsPath baseObjectPath,
            DirectoryConnectorOperationContext context);

        /// <summary>
        /// Runs a base-scope search for exactly the object at objectPath, loading only the
        /// requested attributes (or none, via PrepareRequiredAttributes), and returns the first
        /// result. An empty result set, or either of the two COM error codes treated below as
        /// not-found, returns null when suppressNotFoundException is set and throws
        /// DirectoryObjectNotFoundException otherwise.
        /// </summary>
        public AdmSearchResult GetObject(AdsPath objectPath, string[] requiredAttributes,
            bool suppressNotFoundException, DirectoryConnectorOperationContext context)
        {
            var searcher = BuildSearcher(context).BaseObjectPath(objectPath).Scope(Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_BASE).AddPropertiesToLoad(PrepareRequiredAttributes(requiredAttributes)).Build();

            // To check deleted object we should search directly
            // in deleted object DN because even if we SetControl(LDAP_SERVER_SHOW_DELETED_OID...
            // we will get normal object instead of deleted one if SID was XOR-ed.
            if (objectPath.PathType == AdsPathType.DN &&
                DeletedObjectsHelper.IsDeletedObjectDN(objectPath.DN))
            {
                // Tombstone is set only for DN paths recognized as deleted-object DNs; every other
                // lookup keeps the searcher's default.
                searcher.Tombstone = true;
            }

            try
            {
                // The method returns on the first yielded result, so at most one entry is read
                // even if the search would yield more.
                foreach (AdmSearchResult searchResult in searcher)
                {
                    return searchResult;
                }

                if (suppressNotFoundException)
                {
                    return null;
                }
                throw new DirectoryObjectNotFoundException();
            }
            catch (COMException exception)
            {
                // Both codes get the same not-found handling as an empty result; the try wraps the
                // foreach because the searcher can raise them while it is being enumerated.
                if (exception.ErrorCode == Interop.ComHresult.FromWin32(Interop.Win32ErrorCode.ERROR_DS_NO_SUCH_OBJECT) ||
                    exception.ErrorCode == unchecked((int)0x80005001))
                {
                    if (suppressNotFoundException)
                    {
                        return null;
                    }
                    // The COM error's message and inner exception are carried over, but the
                    // COMException itself is not attached.
                    throw new DirectoryObjectNotFoundException(exception.Message, exception.InnerException);
                }
                // Any other COM error is rethrown with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Creates a searcher builder preset for this connector, with results not cached and
        /// referrals from the server never followed. With a null context, DNRecover keeps its
        /// default and no client context is passed.
        /// </summary>
        public DirectorySearcherBuilder BuildSearcher(DirectoryConnectorOperationContext context = null)
        {
            var parameters = new SearchParameters
            {
                PreferredConnector = this,
                CacheResults = false,
                ReferralChasing = Interop.Adsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER
            };
            if (context != null)
            {
                parameters.DNRecover = context.DNRecover;
            }
            var builder = new DirectorySearcherBuilder(parameters, context?.ClientContext, false);
            return builder;
        }

        /// <summary>
        /// A null or empty list becomes the single entry "1.1", which in LDAP asks for no
        /// attributes, so a search still confirms that the object exists without transferring
        /// values. A non-empty array is returned as the same reference.
        /// </summary>
        public static string[] PrepareRequiredAttributes(string[] requiredAttributes)
        {
            if (requiredAttributes == null || requiredAttributes.Length == 0)
            {
                return new [] {"1.1"};
            }
            return requiredAttributes;
        }

        /// <summary>
        /// For DN paths the DN is returned directly. For other path types it reads
        /// distinguishedName with a base-scope property search, which yields null if no entry or no
        /// value comes back.
        /// </summary>
        protected string GetObjectDN(AdsPath objectPath, DirectoryConnectorOperationContext context)
        {
            if (objectPath.PathType == AdsPathType.DN)
            {
                return objectPath.DN;
            }
            // Performance optimization: some directories (ADAM) are very slow on GetObject,
            // so do not call GetObject
            return GetPropertyValue<string>(objectPath, "distinguishedName", context);
        }

        #region ExecutionLog messages

        /// <summary>
        /// Does nothing when the context has no LogMessageAction; the context itself must not be
        /// null, because its member is read unconditionally. The message type picks the code stored
        /// in the entry: Warning gives 1, Error gives the fixed HRESULT below, and every other type
        /// gives 0.
        /// </summary>
        protected internal static void AddMessageToExecutionLog(string message, MessageType messageType, DirectoryConnectorOperationContext context)
        {
            if (context.LogMessageAction == null)
            {
                return;
            }
            int errorCode = 0;
            if (messageType == MessageType.Warning)
            {
                errorCode = 1;
            }
            else if (messageType == MessageType.Error)
            {
                errorCode = unchecked((int)0x80004005);
            }

            var entry = new AdmExecutionLogEntry(errorCode, messageType, message, null);
            context.LogMessageAction(entry);
        }

        #endregion

        #region PropertyValueRange struct

        /// <summary>
        /// An immutable, inclusive index range of a multi-valued attribute. ToString renders the
        /// suffix appended after the attribute name: min 0 and max 999 give "range=0-999", so a
        /// request becomes "attribute;range=0-999".
        /// </summary>
        protected readonly struct PropertyValueRange
        {
            private readonly uint min;

            private readonly uint max;

            public PropertyValueRange(uint min, uint max)
            {
                this.min = min;
                this.max = max;
            }

            public uint Min
            {
                get { return min; }
            }

            public uint Max
            {
                get { return max; }
            }

            public override string ToString()
            {
                return "range=" + min + "-" + max;
            }

            /// <summary>
            /// Compares by value: a boxed PropertyValueRange is equal when both bounds match, and
            /// an object of any other type is unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is PropertyValueRange)
                {
                    PropertyValueRange other = (PropertyValueRange)obj;
                    return Equals(other);
                }
                return false;
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Mixes both bounds so that equal ranges hash alike; for example, (0, 999)
                    // gives 0 * 397 ^ 999 = 999.
                    return ((int)min * 397) ^ (int)max;
                }
            }

            #region Private Methods
            /// <summary>
            /// The public Equals(object) calls this overload after unboxing, so code outside the
            /// struct sees only the object overload.
            /// </summary>
            private bool Equals(PropertyValueRange other)
            {
                return min == other.min && max == other.max;
            }
            #endregion Private Methods
        }
        #endregion PropertyValueRange struct

        public abstract Sid[] GetTokenGroups(AdsPath objectPath, DirectoryConnectorOperationContext context);

        public abstract Sid[] GetTokenGroupsGlobalAndUniversal(AdsPath objectPath, DirectoryConnectorOperationContext context);

        public abstract bool GetProtectedFromDeletion(AdsPath objectPath, DirectoryConnectorOperationContext context);
        
        public abstract void SetProtectedFromDeletion(AdsPath objectPath, bool value, DirectoryConnectorOperationContext context);
        
        public abstract Guid[] GetParentGroupGuids(AdsPath objectPath, bool directOnly, DirectoryConnectorOperationContext context);

        /// <summary>
        /// Reads the attribute without a range and returns its first value, or default(T) when no
        /// value or no entry comes back.
        /// </summary>
        public T GetPropertyValue<T>(AdsPath objectPath, string propertyName, DirectoryConnectorOperationContext context)
        {
            T[] result = GetPropertyValuesCore<T>(objectPath, propertyName, null, context);
            if (result.Length == 0)
            {
                return default(T);
            }
            return result[0];
        }
        
        /// <summary>
        /// Attributes listed in AttributeNames.RangeNotSupportAttributes are read in one unranged
        /// request. All others are read in ranged requests of 1000 values each: a full block of
        /// 1000 means more may follow, a shorter block ends the loop, and error 8224 wrapped as an
        /// HRESULT also ends it while keeping what was gathered.
        /// </summary>
        public T[] GetPropertyValues<T>(AdsPath objectPath, string propertyName, DirectoryConnectorOperationContext context)
        {
            if (AttributeNames.RangeNotSupportAttributes.Contains(propertyName))
            {
                return GetPropertyValuesCore<T>(objectPath, propertyName, null, context);
            }
            List<T> list = null;
            // The bounds are inclusive, so 0-999 requests 1000 values.
            PropertyValueRange valueRange = new PropertyValueRange(0, 999);
            // AD by default returns only first 1500 values of multi-valued attribute
            // We query each next 1000 values until an exception is caught
            while (true)
            {
                T[] currentPortion;
                try
                {
                    currentPortion = GetPropertyValuesCore<T>(objectPath, propertyName, valueRange, context);
                }
                catch (COMException exception)
                {
                    // Only this code stops the paging without an exception. Blocks already in list
                    // are still returned, and if the code arrives on the first request the result
                    // is an empty array.
                    if (exception.ErrorCode == Interop.ComHresult.FromWin32(8224))
                    {
                        break;
                    }
                    throw;
                }

                // For example, 2300 values come back as 1000, 1000, then 300. The first two blocks
                // go into list, the 300-value block is appended, and the loop ends with 2300
                // values.
                if (currentPortion.Length <= 999)
                {
                    // We should return partial result;
                    if (list == null)
                    {
                        // means that the requested attribute has less then 1000 values
                        return currentPortion;
                    }
                    if (currentPortion.Length > 0)
                    {
                        // might happen when number of results can be divided by 1000
                        list.AddRange(currentPortion);
                    }
                    break;
                }
                if (list == null)
                {
                    // The list is sized for two blocks, since a full block is always followed by
                    // at least one more request.
                    list = new List<T>(currentPortion.Length * 2);
                }
                list.AddRange(currentPortion);
                // Moves to the next 1000 indices: after 0-999 comes 1000-1999, then 2000-2999.
                valueRange = new PropertyValueRange(valueRange.Max + 1, valueRange.Max + 1 + 999);
            }
            if (list != null)
            {
                return list.ToArray();
            }
            return Array.Empty<T>();
        }

        /// <summary>
        /// Runs one base-scope search that loads only the requested attribute, with the range
        /// suffix appended when valueRange is given, and returns the values of the first result.
        /// Values are read back under the plain attribute name, and a missing value or missing
        /// entry yields an empty array, never null.
        /// </summary>
        private T[] GetPropertyValuesCore<T>(AdsPath objectPath, string propertyName,
            PropertyValueRange? valueRange, DirectoryConnectorOperationContext context)
        {
            // propertyName = "attributeName;range=lower-upper"
            // propertyName = "attributeName;range=1-*"
            // propertyName = "attributeName"
            string propertyNameWithRange = propertyName;
            if (valueRange != null)
            {
                propertyNameWithRange += ";" + valueRange.Value;
            }

            foreach (AdmSearchResult searchResult in
                BuildSearcher(context).BaseObjectPath(objectPath).Scope(Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_BASE)
                    .PropertiesToLoad(new string[] {propertyNameWithRange}).Build())
            {
                return searchResult.GetValues<T>(propertyName) ?? Array.Empty<T>();
            }
            return Array.Empty<T>();
        }

        /// <summary>
        /// Requires a DN-form path because it parses objectPath.DN. It returns null when AdsiHelper
        /// finds no parent; otherwise it returns a path to the parent DN on the same server.
        /// </summary>
        protected static AdsPath GetParentPath(AdsPath objectPath)
        {
            DN parent = AdsiHelper.GetObjectParent(new DN(objectPath.DN));
            if (parent == null)
            {
                return null;
            }
            return new AdsPath(objectPath.Server, parent.ToString());
        }

        #region TDirectoryQueries instance creation

        /// <summary>
        /// Each factory hook below is called by its matching lazy property the first time that
        /// property is read (or again if an earlier call returned null).
        /// </summary>
        protected abstract TDirectoryQueries CreateDirectoryQueries();

        #endregion TDirectoryQueries instance creation

        #region TGroupOperations instance creation

        protected abstract TGroupOperations CreateGroupOperations();

        #endregion TGroupOperations instance creation

        #region TUserOperations instance creation

        protected abstract TUserOperations CreateUserOperations();

        #endregion TUserOperations instance creation

        #region TManagedByOperations instance creation

        protected abstract TManagedByOperations CreateManagedByOperations();

        #endregion TManagedByOperations instance creation

        #region TExchangeOperations instance creation

        protected abstract TExchangeOperations CreateExchangeOperations();

        #endregion TExchangeOperations instance creation

        #region TDomainManager instance creation

        protected abstract TDomainManager CreateDomainManager();

        #endregion TDomainManager instance creation
    }
}
