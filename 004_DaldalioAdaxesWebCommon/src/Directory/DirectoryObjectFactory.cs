/*
 * Builds typed directory object models, such as users, groups, computers, contacts, mailboxes,
 * domains and business units, from either a search result or an object snapshot. Both inputs are
 * wrapped in a private properties-source adapter that exposes the DN, class, deleted flag and
 * converted attribute values, so one private CreateObject path does all the type dispatch. That
 * path turns the objectClass values into a type code through a static case-insensitive map and
 * calls the matching Create helper. When no class is mapped it falls back to a business unit
 * container or a plain General object. Account and password status come from userAccountControl
 * and related attributes, and per-domain maxPwdAge values and forest modes are cached across
 * calls.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Directory.ServerInfo;
    using Daldalio.Adaxes.Web.Common.Core;
    using Daldalio.Adaxes.Web.Common.Utils;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Adsi.Search;


    public class DirectoryObjectFactory : IDirectoryObjectFactory
    {
        /// <summary>
        /// Maps objectClass names, compared without regard to case, to type codes; several classes
        /// share one code, such as user and inetOrgPerson or the two resource mailbox classes. Any
        /// name not listed resolves to General through the private GetObjectTypeCode(string).
        /// </summary>
        private static readonly Dictionary<string, DirectoryObjectTypeCode> objectTypesMap = new Dictionary<string,DirectoryObjectTypeCode>(StringComparer.OrdinalIgnoreCase)
            {
                { "user", DirectoryObjectTypeCode.User },
                { "inetOrgPerson", DirectoryObjectTypeCode.User },
                { "computer", DirectoryObjectTypeCode.Computer },
                { "contact", DirectoryObjectTypeCode.Contact },
                { "group", DirectoryObjectTypeCode.Group },
                { "domainDns", DirectoryObjectTypeCode.DomainDns },
                { "adm-BusinessUnit", DirectoryObjectTypeCode.BusinessUnit },
                { "adm-RoomMailbox", DirectoryObjectTypeCode.ResourceMailbox },
                { "adm-EquipmentMailbox", DirectoryObjectTypeCode.ResourceMailbox },
                { "adm-LinkedMailbox", DirectoryObjectTypeCode.LinkedMailbox },
                { "adm-PublicFolderMailbox", DirectoryObjectTypeCode.PublicFolderMailbox },
                { "adm-SystemMailbox", DirectoryObjectTypeCode.SystemMailbox },
            };

        private IAdaxesService service;
        private IAdmObjectProvider objectProvider;
        private IDirectoryPropertyValueConverter propertyValueConverter;
        private IImageResizer imageResizer;
        private IAdsiConvert adsiConvert;
        private IForestModeStorage forestModeStorage;
        /// <summary>
        /// Holds the raw maxPwdAge value read for each domain name, compared without regard to
        /// case, for use by GetPasswordExpirationDate; entries live as long as this factory
        /// instance.
        /// </summary>
        private IDictionary<string, long> defaultMaxPwdAgeCache = new ConcurrentDictionary<string, long>(StringComparer.OrdinalIgnoreCase);

        public DirectoryObjectFactory(
            IAdaxesService service,
            IAdmObjectProvider objectProvider,
            IDirectoryPropertyValueConverter propertyValueConverter,
            IImageResizer imageResizer,
            IAdsiConvert adsiConvert,
            IForestModeStorage forestModeStorage)
        {
            // Every dependency is required, and a null for any one of them throws before any field
            // is set.
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            if (objectProvider == null)
            {
                throw new ArgumentNullException("objectProvider");
            }

            if (propertyValueConverter == null)
            {
                throw new ArgumentNullException("propertyValueConverter");
            }

            if (imageResizer == null)
            {
                throw new ArgumentNullException("imageResizer");
            }

            if (adsiConvert == null)
            {
                throw new ArgumentNullException("adsiConvert");
            }

            if (forestModeStorage == null)
            {
                throw new ArgumentNullException("forestModeStorage");
            }

            this.service = service;
            this.objectProvider = objectProvider;
            this.propertyValueConverter = propertyValueConverter;
            this.imageResizer = imageResizer;
            this.adsiConvert = adsiConvert;
            this.forestModeStorage = forestModeStorage;
        }

        /// <summary>
        /// Adapter that lets CreateObject read a search result and a snapshot the same way.
        /// Subclasses pass raw values through the shared converter in GetPropertyValues, and a null
        /// return there means the attribute is absent.
        /// </summary>
        private abstract  class DirectoryObjectPropertiesSource
        {
            private IDirectoryPropertyValueConverter valueConverter;

            public abstract string DN { get; }
            public abstract string ObjectType { get; }
            public abstract bool IsDeleted { get; }
            public abstract object[] GetPropertyValues(string propertyName);

            protected DirectoryObjectPropertiesSource(IDirectoryPropertyValueConverter valueConverter)
            {
                this.valueConverter = valueConverter;
            }

            /// <summary>
            /// Returns the first converted value cast to T, or default(T) when the attribute is
            /// missing or has no values. For value types that default is 0, so a missing
            /// userAccountControl reads as no flags set; the cast throws if the first value is not
            /// a T.
            /// </summary>
            public T GetPropertyValue<T>(string propertyName)
            {
                object[] propertyValues = GetPropertyValues(propertyName);
                if (propertyValues == null || propertyValues.Length == 0)
                {
                    return default(T);
                }
                else
                {
                    return (T)propertyValues[0];
                }
            }

            /// <summary>
            /// Sends raw ADSI values through the converter given at construction, keyed by
            /// attribute name and ADSI type.
            /// </summary>
            protected object[] ConvertPropertyValues(string propertyName, ADSTYPEENUM adsType, object[] propertyValues)
            {
                return valueConverter.FromAdsiValues(propertyName, adsType, propertyValues);
            }
        }

        /// <summary>
        /// Reads values from a search result; the DN and the deleted flag come straight from the
        /// result.
        /// </summary>
        private class DirectoryObjectPropertiesSearchSource : DirectoryObjectPropertiesSource
        {
            private AdmSearchResult searchResult;

            public DirectoryObjectPropertiesSearchSource(AdmSearchResult searchResult, IDirectoryPropertyValueConverter valueConverter)
                : base(valueConverter)
            {
                if (searchResult == null)
                {
                    throw new ArgumentNullException("searchResult");
                }

                this.searchResult = searchResult;
            }

            public override string DN
            {
                get 
                {
                    // Only LDAP paths give a DN here; any other path type yields null, and
                    // CreateObject then returns null.
                    if (searchResult.AdsPath.PathType != AdsPathType.Ldap)
                    {
                        return null;
                    }

                    return searchResult.AdsPath.DN;
                }
            }

            public override string ObjectType
            {
                get
                {
                    return searchResult.ObjectType;
                }
            }

            public override bool IsDeleted
            {
                get
                {
                    return searchResult.IsDeleted;
                }
            }

            public override object[] GetPropertyValues(string propertyName)
            {
                // An absent attribute yields null rather than an empty array, matching the
                // snapshot source.
                if (!searchResult.Properties.Contains(propertyName))
                {
                    return null;
                }

                var property = searchResult.Properties[propertyName];
                // The value collection is copied into a plain array before conversion.
                var propertyValues = new object[property.Values.Count];
                property.Values.CopyTo(propertyValues, 0);

                return ConvertPropertyValues(propertyName, property.AdsType, propertyValues);
            }
        }

        /// <summary>
        /// Reads values from an object snapshot, indexing its property list once at construction so
        /// that later lookups are dictionary hits.
        /// </summary>
        private class DirectoryObjectPropertiesSnapshotSource : DirectoryObjectPropertiesSource
        {
            private string dn;
            private string objectType;
            private Dictionary<string, IADsPropertyEntry> propertyEntries;

            public DirectoryObjectPropertiesSnapshotSource(IAdmObjectSnapshot snapshot, IDirectoryPropertyValueConverter valueConverter)
                : base(valueConverter)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException("snapshot");
                }

                var path = new AdsPath(snapshot.AdsPath);
                // As with search results, a non-LDAP path leaves the DN null.
                if (path.PathType != AdsPathType.Ldap)
                {
                    this.dn = null;
                }
                else
                {
                    this.dn = path.DN;
                }

                this.objectType = snapshot.Class;
                BuildPropertyCache(snapshot);
            }

            public override string DN
            {
                get 
                {
                    return dn;
                }
            }

            public override string ObjectType
            {
                get
                {
                    return objectType;
                }
            }

            /// <summary>
            /// Snapshots always report not deleted, so CreateObject never fills DeletedObjectInfo
            /// for them.
            /// </summary>
            public override bool IsDeleted
            {
                get
                {
                    return false;
                }
            }

            public override object[] GetPropertyValues(string propertyName)
            {
                IADsPropertyEntry property;
                if (!propertyEntries.TryGetValue(propertyName, out property))
                {
                    return null;
                }

                // A null from ExtractRawValues is passed on as an absent attribute.
                object[] propertyValues = AdsPropertyEntry.ExtractRawValues<object>(property, false);
                if (propertyValues == null)
                {
                    return null;
                }

                return ConvertPropertyValues(propertyName, property.ADsType, propertyValues);
            }

            private void BuildPropertyCache(IAdmObjectSnapshot snapshot)
            {
                propertyEntries = new Dictionary<string, IADsPropertyEntry>(snapshot.PropertyList.PropertyCount, StringComparer.OrdinalIgnoreCase);

                for (int i = 0; i < snapshot.PropertyList.PropertyCount; i++)
                {
                    var item = (IADsPropertyEntry)snapshot.PropertyList.Item(i);
                    // When the property list holds the same name twice (compared without regard to
                    // case), the first entry wins and later ones are skipped, which also keeps Add
                    // from throwing.
                    if (propertyEntries.ContainsKey(item.Name))
                    {
                        continue;
                    }

                    propertyEntries.Add(item.Name, item);
                }
            }
        }

        /// <summary>
        /// Wraps the search result and hands off to the private CreateObject, so the result can be
        /// null when the search result has no LDAP DN or no objectGuid.
        /// </summary>
        public DirectoryObject CreateObject(AdmSearchResult searchResult, CreateDirectoryObjectParameters createObjectParams)
        {
            if (searchResult == null)
            {
                throw new ArgumentNullException("searchResult");
            }

            if (createObjectParams == null)
            {
                throw new ArgumentNullException("createObjectParams");
            }

            var source = new DirectoryObjectPropertiesSearchSource(searchResult, propertyValueConverter);

            return CreateObject(source, createObjectParams);
        }

        /// <summary>
        /// Same as the search-result overload but for a snapshot; the object built here is never
        /// marked deleted.
        /// </summary>
        public DirectoryObject CreateObject(IAdmObjectSnapshot objectSnapshot, CreateDirectoryObjectParameters createObjectParams)
        {
            if (objectSnapshot == null)
            {
                throw new ArgumentNullException("objectSnapshot");
            }

            if (createObjectParams == null)
            {
                throw new ArgumentNullException("createObjectParams");
            }

            var source = new DirectoryObjectPropertiesSnapshotSource(objectSnapshot, propertyValueConverter);

            return CreateObject(source, createObjectParams);
        }

        /// <summary>
        /// Walks the class hierarchy breadth first, starting at objectClass and moving up through
        /// Superiors, and returns the first mapped code it finds. For example, an unmapped class
        /// whose superiors include user resolves to User on the second level. The checked set skips
        /// classes already seen, so a class reached by two routes, or a cycle in Superiors, is
        /// visited once, and the loop ends when a level adds nothing new. Returns General when no
        /// class in the chain is mapped.
        /// </summary>
        public DirectoryObjectTypeCode GetObjectTypeCode(NtdsObjectClass objectClass)
        {
            if (objectClass == null)
            {
                throw new ArgumentNullException("objectClass");
            }

            var checkedClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var currentLevelClasses = new[] { objectClass };
            while (currentLevelClasses.Length != 0)
            {
                var newLevelClasses = new List<NtdsObjectClass>();
                foreach (var currentLevelClass in currentLevelClasses)
                {
                    if (!checkedClasses.Add(currentLevelClass.Name))
                    {
                        continue;
                    }

                    DirectoryObjectTypeCode resolvedTypeCode = GetObjectTypeCode(currentLevelClass.Name);
                    if (resolvedTypeCode != DirectoryObjectTypeCode.General)
                    {
                        return resolvedTypeCode;
                    }

                    newLevelClasses.AddRange(currentLevelClass.Superiors);
                }

                currentLevelClasses = newLevelClasses.ToArray();
            }

            return DirectoryObjectTypeCode.General;
        }

        /// <summary>
        /// Creates the directory object.
        /// </summary>
        /// <exception cref="ArgumentNullException">Argument <paramref name="propertiesSource"/> is empty.</exception>
        /// <exception cref="ArgumentNullException">Argument <paramref name="createObjectParams"/> is empty.</exception>
        private DirectoryObject CreateObject(DirectoryObjectPropertiesSource propertiesSource, CreateDirectoryObjectParameters createObjectParams)
        {
            if (propertiesSource == null)
            {
                throw new ArgumentNullException("propertiesSource");
            }

            if (createObjectParams == null)
            {
                throw new ArgumentNullException("createObjectParams");
            }

            // A missing DN or objectGuid ends processing with a null result rather than an
            // exception, so callers must handle null.
            string dn = propertiesSource.DN;
            if (dn == null)
            {
                // search is probably over the global catalog
                return null;
            }

            string guidString = propertiesSource.GetPropertyValue<string>("objectGuid");
            if (guidString == null)
            {
                // search is probably over directory without unique objects
                return null;
            }

            // new Guid throws FormatException if the converted objectGuid string does not parse as
            // a GUID.
            var guid = new Guid(guidString);
            // The objectClass values drive the type choice; when that attribute is absent, the
            // source's single ObjectType is used instead.
            object[] objectTypeCodes = propertiesSource.GetPropertyValues("objectClass");
            if (objectTypeCodes == null || objectTypeCodes.Length == 0)
            {
                objectTypeCodes = new object[] { propertiesSource.ObjectType };
            }

            string displayName = null;
            // The display name comes from the first property in DisplayNameProperties that has a
            // value, taken in the order given, and stays null if none do.
            foreach (var displayNameProperty in createObjectParams.DisplayNameProperties)
            {
                object propertyValue = propertiesSource.GetPropertyValue<object>(displayNameProperty);
                if (propertyValue != null)
                {
                    displayName = propertyValue.ToString();
                    break;
                }
            }

            bool isDeletedObject = false;
            string lastKnownParentDN = null;
            string originalDisplayName = null;

            // For deleted objects, a name is built from the DN when none was found. The last known
            // parent is read, and the original name comes from msDS-LastKnownRDN, or from the DN
            // when that attribute is missing.
            if (propertiesSource.IsDeleted)
            {
                isDeletedObject = true;

                if (string.IsNullOrEmpty(displayName))
                {
                    // if display name not specified (use ldap path short display name)
                    var path = new DN(propertiesSource.DN);
                    displayName = adsiConvert.ToShortDisplayName(path);
                }

                var lastKnownParentValue = propertiesSource.GetPropertyValue<object>("lastKnownParent");
                if (lastKnownParentValue != null)
                {
                    lastKnownParentDN = lastKnownParentValue.ToString();
                }

                var lastKnownRDNValue = propertiesSource.GetPropertyValue<object>("msDS-LastKnownRDN");
                if (lastKnownRDNValue != null)
                {
                    originalDisplayName = lastKnownRDNValue.ToString();
                }
                else
                    originalDisplayName = adsiConvert.ToShortDisplayName(new DN(propertiesSource.DN));
            }

            // An object whose last objectClass value is adm-ManagedDomain and that has no display
            // name takes the Value of its DN's Leaf instead.
            if (string.IsNullOrEmpty(displayName) && objectTypeCodes.Length != 0 && StringComparer.OrdinalIgnoreCase.Equals(objectTypeCodes[objectTypeCodes.Length - 1], "adm-ManagedDomain"))
            {
                var path = new DN(propertiesSource.DN);
                displayName = path.Leaf.Value;
            }

            DirectoryObject result = null;

            // Classes are tried from the last objectClass value back to the first, so the last
            // mapped class wins. For example, {top, person, organizationalPerson, user, computer}
            // hits computer first and yields a DirectoryComputer, not a DirectoryUser. A class
            // mapped to General leaves result null and the loop moves on, and the first non-null
            // result stops it.
            for (int i = objectTypeCodes.Length - 1; i >= 0; i--)
            {
                var objectType = (string)objectTypeCodes[i];
                var directoryObjectType = GetObjectTypeCode(objectType);
                switch (directoryObjectType)
                {
                    case DirectoryObjectTypeCode.Contact:
                        result = CreateContact(guid, propertiesSource.DN, propertiesSource.ObjectType, displayName, createObjectParams, propertiesSource);
                        break;

                    case DirectoryObjectTypeCode.User:
                        result = CreateUser(guid, propertiesSource.DN, propertiesSource.ObjectType, displayName, createObjectParams, propertiesSource);
                        break;

                    case DirectoryObjectTypeCode.Group:
                        result = CreateGroup(guid, propertiesSource.DN, propertiesSource.ObjectType, displayName, propertiesSource);
                        break;

                    case DirectoryObjectTypeCode.Computer:
                        result = CreateComputer(guid, propertiesSource.DN, propertiesSource.ObjectType, displayName, propertiesSource);
                        break;
                    case DirectoryObjectTypeCode.DomainDns:
                        result = CreateDomainDns(guid, propertiesSource.DN, propertiesSource.ObjectType, displayName);
                        break;
                    case DirectoryObjectTypeCode.BusinessUnit:
                        result = CreateBusinessUnit(guid, propertiesSource.DN, propertiesSource.ObjectType, displayName);
                        break;
                    case DirectoryObjectTypeCode.ResourceMailbox:
                    case DirectoryObjectTypeCode.LinkedMailbox:
                    case DirectoryObjectTypeCode.PublicFolderMailbox:
                    case DirectoryObjectTypeCode.SystemMailbox:
                        result = CreateMailbox(guid, propertiesSource.DN, propertiesSource.ObjectType, directoryObjectType, displayName, propertiesSource, createObjectParams);
                        break;
                }

                if (result != null)
                {
                    break;
                }
            }

            // When no class was mapped, a container at or under the business units container
            // becomes a DirectoryBusinessUnitContainer; otherwise a plain General object is built,
            // so result is never null past this point.
            if (result == null)
            {
                result = CreateBusinessUnitContainer(guid, propertiesSource.DN, propertiesSource.ObjectType, displayName);
            }

            if (result == null)
            {
                result = new DirectoryObject(guid, propertiesSource.DN, propertiesSource.ObjectType, DirectoryObjectTypeCode.General, displayName);
            }

            if (isDeletedObject)
            {
                // The third argument is true when the built object has no DomainName.
                result.DeletedObjectInfo = new DeletedObjectInfo(lastKnownParentDN, originalDisplayName, string.IsNullOrEmpty(result.DomainName));
            }

            // Every name in PropertiesToCopy ends up in Properties: an absent attribute gets an
            // empty array, and a name already present is left as it is.
            foreach (string extraProperty in createObjectParams.PropertiesToCopy)
            {
                if (!result.Properties.ContainsKey(extraProperty))
                {
                    object[] values = propertiesSource.GetPropertyValues(extraProperty);
                    if (values != null)
                    {
                        result.Properties.Add(extraProperty, values);
                    }
                    else
                    {
                        result.Properties.Add(extraProperty, new object[] { });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Users get both account and password status; the thumbnail is fetched only when the
        /// parameters ask for one.
        /// </summary>
        private DirectoryUser CreateUser(Guid guid, string dn, string objectType, string displayName, CreateDirectoryObjectParameters createObjectParams, DirectoryObjectPropertiesSource properties)
        {
            DirectoryAccountStatus accountStatus = GetAccountStatus(properties);
            DirectoryPasswordStatus passwordStatus = GetPasswordStatus(properties);
            var result = new DirectoryUser(guid, dn, objectType, displayName, accountStatus, passwordStatus);
            if (createObjectParams.ThumbnailPhoto != null)
            {
                result.ThumbnailPhoto = GetThumbnailPhoto(properties, createObjectParams.ThumbnailPhoto);
            }

            return result;
        }

        private DirectoryGroup CreateGroup(Guid guid, string dn, string objectType, string displayName, DirectoryObjectPropertiesSource properties)
        {
            // A missing groupType reads as 0 before the type and scope are extracted from it.
            var groupType = properties.GetPropertyValue<int>("groupType");
            DirectoryGroupType directoryGroupType = adsiConvert.ExtractGroupType(groupType);
            DirectoryGroupScope directoryGroupScope = adsiConvert.ExtractGroupScope(groupType);

            return new DirectoryGroup(guid, dn, objectType, displayName, directoryGroupType, directoryGroupScope);
        }
            
        /// <summary>
        /// Contacts carry no account or password status, only the optional thumbnail.
        /// </summary>
        private DirectoryPerson CreateContact(Guid guid, string dn, string objectType, string displayName, CreateDirectoryObjectParameters createObjectParams, DirectoryObjectPropertiesSource properties)
        {
            var result = new DirectoryPerson(guid, dn, objectType, DirectoryObjectTypeCode.Contact, displayName);
            if (createObjectParams.ThumbnailPhoto != null)
            {
                result.ThumbnailPhoto = GetThumbnailPhoto(properties, createObjectParams.ThumbnailPhoto);
            }

            return result;
        }

        private DirectoryComputer CreateComputer(Guid guid, string dn, string objectType, string displayName, DirectoryObjectPropertiesSource properties)
        {
            DirectoryComputerType computerType = DirectoryComputerType.WorkstationOrServer;
            // The server trust account bit in userAccountControl marks a domain controller.
            // Everything else, including a missing attribute, is a workstation or server.
            if ((properties.GetPropertyValue<int>("userAccountControl") & (int) ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0)
            {
                computerType = DirectoryComputerType.DomainController;
            }

            DirectoryAccountStatus accountStatus = GetAccountStatus(properties);
            DirectoryPasswordStatus passwordStatus = GetPasswordStatus(properties);
            return new DirectoryComputer(guid, dn, objectType, displayName, computerType, accountStatus, passwordStatus);
        }

        /// <summary>
        /// Finds the managed domain whose name matches the domain taken from the DN; when none
        /// matches, only the basic fields are set and GetManagedDomains is still called each time.
        /// </summary>
        private DirectoryDomainDns CreateDomainDns(Guid guid, string dn, string objectType, string displayName)
        {
            var objectDomain = Transform.ExtractDomainNameFromDN(new DN(dn));
            var managedDomain = service.GetManagedDomains().FirstOrDefault(x => StringComparer.OrdinalIgnoreCase.Equals(objectDomain, x.Name));

            var result = new DirectoryDomainDns(guid, dn, objectType, displayName);

            if (managedDomain != null)
            {
                result.ForestName = managedDomain.ForestName;
                result.Mode = managedDomain.Mode;
                result.NetbiosName = managedDomain.NetbiosName;
                result.Status = managedDomain.Status;
                ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode;
                // The forest mode is read from the shared storage first and is loaded from the
                // domainDNS object only on a miss; the cast throws if the provider returns a
                // different object type.
                if (!forestModeStorage.TryGetValue(managedDomain.ForestName, out forestMode))
                {
                    DirectoryObjectKey key = new DNDirectoryObjectKey(dn);
                    IAdmDomainDnsWrapper admDomainDns = (IAdmDomainDnsWrapper)objectProvider.GetObject(key);
                    if (admDomainDns.TryGetForestMode(out forestMode))
                    {
                        try
                        {
                            forestModeStorage.Add(managedDomain.ForestName, forestMode);
                        }
                        catch (ArgumentException)
                        {
                            // domainDNS object may be read at once by several threads
                            // this catch block suppresses an exception when a forest mode is attempted to be added to storage twice
                        }
                    }
                }
                // ForestMode gets whatever the last TryGet call wrote into forestMode, and that
                // includes the case where both lookups failed.
                result.ForestMode = forestMode;
            }
            return result;
        }

        private DirectoryBusinessUnit CreateBusinessUnit(Guid guid, string dn, string objectType, string displayName)
        {
            // The business units container DN is looked up on each call and stored with the unit.
            string businessUnitsContainerDN = objectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.BusinessUnitsContainer);
            return new DirectoryBusinessUnit(guid, dn, objectType, displayName, businessUnitsContainerDN);
        }

        private DirectoryBusinessUnitContainer CreateBusinessUnitContainer(Guid guid, string dn, string objectType, string displayName)
        {
            DirectoryBusinessUnitContainer result = null;
            // Only objects whose class is exactly container (in any case) and that sit at or under
            // the business units container qualify. Anything else returns null, so CreateObject
            // falls back to a General object.
            if (string.Equals(objectType, "container", StringComparison.OrdinalIgnoreCase) && IsDescendantOfBusinessUnitsContainer(dn))
            {
                string businessUnitsContainerDN = objectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.BusinessUnitsContainer);
                result = new DirectoryBusinessUnitContainer(guid, dn, objectType, DirectoryObjectTypeCode.General, displayName, businessUnitsContainerDN);
            }

            return result;
        }

        /// <summary>
        /// Mailboxes keep the specific type code passed in and get account status but no password
        /// status.
        /// </summary>
        private DirectoryMailbox CreateMailbox(Guid guid, string dn, string objectType, DirectoryObjectTypeCode objectTypeCode, string displayName, DirectoryObjectPropertiesSource properties, CreateDirectoryObjectParameters createObjectParams)
        {
            DirectoryAccountStatus accountStatus = GetAccountStatus(properties);
            var result = new DirectoryMailbox(guid, dn, objectType, objectTypeCode, displayName, accountStatus);
            if (createObjectParams.ThumbnailPhoto != null)
            {
                result.ThumbnailPhoto = GetThumbnailPhoto(properties, createObjectParams.ThumbnailPhoto);
            }
            
            return result;
        }

        /// <summary>
        /// True when the path is a descendant of the well-known business units container or equal
        /// to it, so the container itself counts.
        /// </summary>
        private bool IsDescendantOfBusinessUnitsContainer(string dn)
        {
            var path = new DN(dn);
            var businessUnitsContainer = new DN(objectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.BusinessUnitsContainer));
            return path.IsDescendantOf(businessUnitsContainer) || path.Equals(businessUnitsContainer);
        }
        
        /// <summary>
        /// Never returns null: a missing photo, or a null from the resizer, both become an empty
        /// array. A present photo is passed to the resizer together with MaxWidth and MaxHeight.
        /// </summary>
        private byte[] GetThumbnailPhoto(DirectoryObjectPropertiesSource properties, FetchThumbnailPhotoInfo fetchInfo)
        {
            var rawValue = properties.GetPropertyValue<byte[]>(fetchInfo.PropertyName);
            if (rawValue == null)
            {
                return new byte[0];
            }

            var result = imageResizer.Resize(rawValue, fetchInfo.MaxWidth, fetchInfo.MaxHeight);
            if (result == null)
            {
                return new byte[0];
            }

            return result;
        }

        /// <summary>
        /// Plain map lookup that gives General for unknown names; unlike the public overload, it
        /// does not walk superiors.
        /// </summary>
        private DirectoryObjectTypeCode GetObjectTypeCode(string objectClass)
        {
            DirectoryObjectTypeCode result;
            if (objectTypesMap.TryGetValue(objectClass, out result))
            {
                return result;
            }
            else
            {
                return DirectoryObjectTypeCode.General;
            }
        }

        /// <summary>
        /// Disabled comes from userAccountControl and locked out from
        /// msDS-User-Account-Control-Computed, and a missing attribute reads as 0, which makes the
        /// flag false. Account expiry goes through ToDateTime, so values flagged as never or
        /// unspecified become null.
        /// </summary>
        private static DirectoryAccountStatus GetAccountStatus(DirectoryObjectPropertiesSource properties)
        {
            bool isAccountDisabledAttributeValue = (properties.GetPropertyValue<int>("userAccountControl") & (int) ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0;
            bool isAccountLockedOutAttributeValue = (properties.GetPropertyValue<int>("msDS-User-Account-Control-Computed") & (int) ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT) != 0;
            DateTime? accountExpirationDateAttributeValue = ToDateTime(properties.GetPropertyValue<LargeInteger>("accountExpires"));

            return new DirectoryAccountStatus(isAccountDisabledAttributeValue, isAccountLockedOutAttributeValue, accountExpirationDateAttributeValue);
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins: no-expiry flags on the account
        /// come before a zero pwdLastSet, and both come before computing a date. For example, a
        /// user with DONT_EXPIRE_PASSWD and a pwdLastSet of 0 is reported as NeverExpires, not
        /// NoExpiryMustBeChanged.
        /// </summary>
        private DirectoryPasswordStatus GetPasswordStatus(DirectoryObjectPropertiesSource properties)
        {
            LargeInteger pwdLastSetRaw = properties.GetPropertyValue<LargeInteger>("pwdLastSet");
            DateTime? pwdLastSetValue = ToDateTime(pwdLastSetRaw);

            DirectoryPasswordExpirationStatus expirationStatus;
            DateTime? expirationDate;

            var userAccountControl = (ADS_USER_FLAG_ENUM)properties.GetPropertyValue<int>("userAccountControl");
            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) == ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD)
            {
                expirationStatus = DirectoryPasswordExpirationStatus.NeverExpires;
                expirationDate = null;
            }
            else if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED) == ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED)
            {
                expirationStatus = DirectoryPasswordExpirationStatus.NoExpirySmartCardRequired;
                expirationDate = null;
            }
            else if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT) == ADS_USER_FLAG_ENUM.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT)
            {
                expirationStatus = DirectoryPasswordExpirationStatus.NoExpiryInterdomainTrustAccount;
                expirationDate = null;
            }
            else if (pwdLastSetRaw != null && pwdLastSetRaw.Low == 0 && pwdLastSetRaw.High == 0)
            {
                expirationStatus = DirectoryPasswordExpirationStatus.NoExpiryMustBeChanged;
                expirationDate = null;
            }
            else
            {
                // A null date from the computation is reported as NeverExpires.
                expirationDate = GetPasswordExpirationDate(properties);
                if (!expirationDate.HasValue)
                {
                    expirationStatus = DirectoryPasswordExpirationStatus.NeverExpires;
                }
                else
                {
                    expirationStatus = DirectoryPasswordExpirationStatus.Expires;
                }
            }

            return new DirectoryPasswordStatus(pwdLastSetValue, expirationStatus, expirationDate);
        }

        /// <summary>
        /// Prefers the computed msDS-UserPasswordExpiryTimeComputed value, and only when that
        /// attribute is absent does it add the domain's maxPwdAge to pwdLastSet.
        /// </summary>
        private DateTime? GetPasswordExpirationDate(DirectoryObjectPropertiesSource propertiesSource)
        {
            LargeInteger msPasswordExpiryTimeComputed = propertiesSource.GetPropertyValue<LargeInteger>("msDS-UserPasswordExpiryTimeComputed");
            if (msPasswordExpiryTimeComputed != null)
            {
                return ToDateTime(msPasswordExpiryTimeComputed);
            }

            // Without a usable pwdLastSet time, no date can be computed.
            DateTime? pwdLastSetTime = ToDateTime(propertiesSource.GetPropertyValue<LargeInteger>("pwdLastSet"));
            if (!pwdLastSetTime.HasValue)
            {
                return null;
            }

            // Any exception while resolving the domain, reading maxPwdAge or adding it to the date
            // makes the method return null.
            try
            {
                var objectDomain = Transform.ExtractDomainNameFromDN(new DN(propertiesSource.DN));
                var managedDomains = service.GetManagedDomains();

                long maxPwdAge;

                // The cache is keyed by domain name and is safe for concurrent use. A domain that
                // returns early is never cached, so it is looked up again on every call.
                if (!defaultMaxPwdAgeCache.TryGetValue(objectDomain, out maxPwdAge))
                {
                    var managedDomain = managedDomains.FirstOrDefault(
                        x => StringComparer.OrdinalIgnoreCase.Equals(objectDomain, x.Name)
                        && x.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAIN_STATUS_OK);

                    if (managedDomain == null)
                    {
                        return null;
                    }

                    // A domain whose Mode is at or above the Windows Server 2008 level returns
                    // null here instead of a date.
                    if ((ushort)managedDomain.Mode >= (ushort)ADM_ADWIN_SERVER_VERSION_ENUM.ADM_ADWIN_SERVER_VERSION_WINDOWSSERVER2008)
                    {
                        return null;
                    }

                    var propertyValues = objectProvider.GetObject(new DNDirectoryObjectKey(managedDomain.DefaultNamingContext)).GetPropertyValues("maxPwdAge");
                    LargeInteger maxPwdAgeInDomain;
                    // A domain with no maxPwdAge value is treated as 0 and cached, while a value
                    // that is not a LargeInteger returns null without being cached.
                    if (propertyValues == null || propertyValues.Length == 0)
                    {
                        maxPwdAgeInDomain = new LargeInteger(0);
                    }
                    else
                    {
                        maxPwdAgeInDomain = propertyValues[0] as LargeInteger;
                        if (maxPwdAgeInDomain == null)
                        {
                            return null;
                        }
                    }

                    maxPwdAge = maxPwdAgeInDomain.ToLong();
                    defaultMaxPwdAgeCache[objectDomain] = maxPwdAge;
                }

                return CalculatePasswordExpirationDate(pwdLastSetTime.Value, maxPwdAge);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the absolute value of maxPwdAge, in 100-nanosecond ticks, to pwdLastSet; Active
        /// Directory stores this interval as a negative number. For example, a maxPwdAge of
        /// -864000000000 (one day) gives pwdLastSet plus one day. Values that AdsLargeInteger
        /// reports as never or unspecified give null instead.
        /// </summary>
        private DateTime? CalculatePasswordExpirationDate(DateTime pwdLastSetValue, long maxPwdAge)
        {
            if (AdsLargeInteger.IsNever(maxPwdAge) || AdsLargeInteger.IsUnspecified(maxPwdAge))
            {
                return null;
            }
            else
            {
                return pwdLastSetValue.AddTicks(Math.Abs(maxPwdAge));
            }
        }

        /// <summary>
        /// A missing LargeInteger reads as 0.
        /// </summary>
        private static long ToInt64(LargeInteger largeInteger)
        {
            if (largeInteger == null)
            {
                return 0;
            }

            return largeInteger.ToLong();
        }

        /// <summary>
        /// Treats the value as a UTC FILETIME. Values flagged as never or unspecified yield null,
        /// and so do values that FromFileTimeUtc rejects as out of range, such as negatives.
        /// </summary>
        private static DateTime? ToDateTime(LargeInteger largeInteger)
        {
            long utcDateAsFileTimeUtc = ToInt64(largeInteger);
            if (!AdsLargeInteger.IsNever(utcDateAsFileTimeUtc) && !AdsLargeInteger.IsUnspecified(utcDateAsFileTimeUtc))
            {
                try
                {
                    return DateTime.FromFileTimeUtc(utcDateAsFileTimeUtc);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }

            return null;
        }
    }
}
