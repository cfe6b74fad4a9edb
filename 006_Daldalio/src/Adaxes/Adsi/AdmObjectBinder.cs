using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Provides a set of methods for binding to objects in Active Directory.
    /// </summary>
    public static class AdmObjectBinder
    {
        /// <summary>
        /// Win32 error returned by the directory when the bound path names no object; mapped to an
        /// HRESULT before comparing with COM errors.
        /// </summary>
        private const int ErrorDsNoSuchObject = 8240;
        /// <summary>
        /// Win32 error reported when objectClass or objectGuid cannot be read for a search result.
        /// </summary>
        private const int ErrorDsNoAttributeOrValue = 8202;

        /// <summary>
        /// Binds to the object parent.
        /// </summary>
        /// <param name="objPath">Path to the object.</param>
        /// <param name="clientContext">Client context of operation.</param>
        /// <param name="pipelined">If <c>true</c>, only attributes that have been loaded will be available via <see cref="IAdmTop.Get(string,bool)"/>. Update options and propagation algorithm will be changed.</param>
        /// <param name="requiredAttributes">Array of attributes required by the caller.</param>
        /// <returns>The interface of object's parent parent.</returns>
        public static IAdmObject BindToParent(AdsPath objPath, ClientContext clientContext = null, bool pipelined = false, params string[] requiredAttributes)
        {
            if (objPath == null)
            {
                throw new ArgumentNullException("objPath");
            }

            // Validate parameters: 
            // Pipelined without clientcontext
            if (pipelined && clientContext == null)
            {
                throw new ArgumentException(AdsiStrings.ErrorPipelinedObjectWithoutClientContext);
            }
            // Fast binding skips the lookup that confirms the object exists, so a parent reached
            // this way could not be told apart from a missing one; the combination is rejected up
            // front.
            if (clientContext != null && ((clientContext.AuthOptions & ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND) != 0))
            {
                throw new ArgumentException(AdsiStrings.ErrorFastBindingNotSupported, "clientContext");
            }

            // A null parent path means the object sits at the top of its naming context, and the
            // method returns null instead of throwing.
            AdsPath parentObjPath = AdsiHelper.GetObjectParent(objPath);
            if (parentObjPath == null)
            {
                return null;
            }

            try
            {
                return AdmObjectBinder.BindToObject(parentObjPath, clientContext, pipelined, requiredAttributes);
            }
            catch (COMException exception)
            {
                // A parent that no longer exists, or cannot be seen, is reported as null; every
                // other COM failure propagates unchanged.
                if (exception.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                {
                    return null;
                }
                throw;
            }
        }

        /// <summary>
        /// Binds to the object at the specified <see cref="AdsPath"/> string.
        /// </summary>
        /// <param name="path">The <see cref="AdsPath"/> name of the object to which you want to bind.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined">Determines whether pipelined update should be performed to save changes.</param>
        /// <param name="requiredAttributes">Array of attributes required by the caller.</param>
        /// <returns>The bound directory object.</returns>
        public static IAdmObject BindToObject(string path, ClientContext clientContext = null, bool pipelined = false, params string[] requiredAttributes)
        {
            AdsPath adsPath = new AdsPath(path);
            return AdmObjectBinder.BindToObject(adsPath, clientContext, pipelined, requiredAttributes);
        }

        /// <summary>
        /// Binds to the object with the specified SID string.
        /// </summary>
        /// <param name="sid">Object's SID.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined">Determines whether pipelined update should be performed to save changes.</param>
        /// <param name="requiredAttributes">Array of attributes required by the caller.</param>
        /// <returns>The bound directory object.</returns>
        public static IAdmObject BindToObject(Sid sid, ClientContext clientContext = null, bool pipelined = false, params string[] requiredAttributes)
        {
            // SID and GUID paths carry no server, so the locator has to resolve them to a concrete
            // replica.
            AdsPath adsPath = new AdsPath("Adaxes", null, sid);
            return AdmObjectBinder.BindToObject(adsPath, clientContext, pipelined, requiredAttributes);
        }

        /// <summary>
        /// Binds to the object with the specified Guid.
        /// </summary>
        /// <param name="guid">Object's Guid.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined">Determines whether pipelined update should be performed to save changes.</param>
        /// <param name="requiredAttributes">Array of attributes required by the caller.</param>
        /// <returns>The bound directory object.</returns>
        public static IAdmObject BindToObject(Guid guid, ClientContext clientContext = null, bool pipelined = false, params string[] requiredAttributes)
        {
            AdsPath adsPath = new AdsPath("Adaxes", null, guid);
            return AdmObjectBinder.BindToObject(adsPath, clientContext, pipelined, requiredAttributes);
        }

        /// <summary>
        /// Binds to the directory object at the specified path.
        /// </summary>
        /// <param name="adsPath">The path of the object to load.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined">Determines whether pipelined update should be performed to save changes.</param>
        /// <param name="requiredAttributes">Array of attributes required by the caller.</param>
        /// <returns>The bound directory object.</returns>
        public static IAdmObject BindToObject(AdsPath adsPath, ClientContext clientContext = null, bool pipelined = false, params string[] requiredAttributes)
        {
            bool fastBind = false;
            if (clientContext != null)
            {
                fastBind = ((clientContext.AuthOptions & ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND) != 0);
            }
            if (adsPath == null)
            {
                throw new ArgumentNullException("adsPath");
            }
            // Fast binding builds the object from the path alone, with no round trip to the
            // directory, so the object GUID stays empty and the concrete class is unknown; the
            // result is always a plain container.
            if (fastBind)
            {
                AdsPath objAdsPath = adsPath;
                // A DN without a server is given a replica server derived from the DN, because no
                // lookup will pick one later.
                if (string.IsNullOrEmpty(objAdsPath.Server) && objAdsPath.PathType == AdsPathType.DN)
                {
                    Ldap.DN objDN = new Ldap.DN(objAdsPath.DN);
                    objAdsPath = new AdsPath(AdsiHelper.GetObjectReplicaServerName(objDN), objAdsPath.Path);
                }

                AdmObjectInfo objectInfo = new AdmObjectInfo(objAdsPath, true, clientContext, Guid.Empty);
                AdmContainer admContainer = new AdmContainer(objectInfo, null);
                return pipelined ? admContainer.AsPipelined() : admContainer;
            }

            // objectGuid and objectClass are always requested, since the search-result overload
            // needs both to build the object info and to pick the concrete type.
            return AdmObjectBinder.BindToObject(AdmObjectLocator.Instance.Locate(adsPath, clientContext, pipelined, AdsiHelper.MergeAttributeNames(requiredAttributes, "objectGuid", "objectClass")), clientContext, pipelined);
        }

        /// <summary>
        /// Binds to the directory object represented by the specified search results.
        /// </summary>
        /// <param name="searchResult">The search results object.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined">Determines whether pipelined update should be performed to save changes.</param>
        /// <returns>The bound directory object.</returns>
        public static IAdmObject BindToObject(AdmSearchResult searchResult, ClientContext clientContext = null, bool pipelined = false)
        {
            if (searchResult == null)
            {
                throw new ArgumentNullException("searchResult");
            }
            if (pipelined && clientContext == null)
            {
                throw new ArgumentException(AdsiStrings.ErrorPipelinedObjectWithoutClientContext);
            }

            AdsPath objAdsPath;
            IAdmObject admObject;
            // An LDAP or ADSI path type in a search result stands for the directory root, which
            // has no GUID or class to read; it is wrapped as RootDSE on the same namespace and
            // server.
            if (searchResult.AdsPath.PathType == AdsPathType.ServerRoot || searchResult.AdsPath.PathType == AdsPathType.RootDse)
            {
                // binding to RootDSE
                objAdsPath = new AdsPath(searchResult.AdsPath.Namespace, searchResult.AdsPath.Server, "RootDSE");
                admObject = new AdmRootDse(new AdmObjectInfo(objAdsPath, true, clientContext, Guid.Empty), searchResult);
            }
            else
            {
                List<string> extraAttributes = new List<string>();
                if (!searchResult.Properties.Contains("objectClass"))
                {
                    extraAttributes.Add("objectClass");
                }
                if (!searchResult.Properties.Contains("objectGuid"))
                {
                    extraAttributes.Add("objectGuid");
                }

                // A search result that lacks objectClass or objectGuid is completed by a
                // base-scope read of that single object; the values found are added to the
                // caller's result in place.
                if (extraAttributes.Count > 0)
                {
                    //There is some extra attributes to read
                    using (IEnumerator<AdmSearchResult> extraSearchResults = new DirectorySearcherBuilder(clientContext, pipelined)
                        .BaseObjectPath(searchResult.AdsPath)
                        .Scope(ADS_SCOPEENUM.ADS_SCOPE_BASE)
                        .ReferralChasing(ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_SUBORDINATE | ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_EXTERNAL)
                        .AddPropertiesToLoad(extraAttributes.ToArray())
                        .Build()
                        .GetEnumerator())
                    {
                        int fillerCount = 0;
                        if (extraSearchResults.MoveNext())
                        {
                            AdmSearchResult extraSearchResult = extraSearchResults.Current;
                            foreach (String attrName in extraAttributes)
                            {
                                if (extraSearchResult != null && extraSearchResult.Properties.Contains(attrName))
                                {
                                    searchResult.Properties.Add(extraSearchResult.Properties[attrName]);
                                    fillerCount++;
                                }
                            }
                        }

                        // Both attributes are mandatory: if the extra read returns nothing, or
                        // returns only one of them, binding fails with the no-attribute error
                        // instead of producing an object with no GUID.
                        if (fillerCount < extraAttributes.Count)
                        {
                            throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorPropertiesCanNotBeReadTemplate, FormattedMessageUtils.EnclosePropertyName("objectClass", false), FormattedMessageUtils.EnclosePropertyName("objectGuid", false)), ComHresult.FromWin32(ErrorDsNoAttributeOrValue));
                        }
                    }
                }

                // objectClass may still be absent if only objectGuid was requested and found
                // missing; a null class list then falls back to a plain container.
                string[] objectClasses = null;
                if (searchResult.Properties.Contains("objectClass"))
                {
                    AdmSearchResultProperty objectClassProperty = searchResult.Properties["objectClass"];
                    objectClasses = new string[objectClassProperty.Values.Count];
                    for (int i = 0; i < objectClassProperty.Values.Count; i++)
                    {
                        objectClasses[i] = (string)objectClassProperty.Values[i];
                    }
                }

                // Only the first objectGuid value is used, and it must be a byte array to
                // construct the Guid.
                AdmObjectInfo objectInfo = new AdmObjectInfo(searchResult.AdsPath, true, clientContext, new Guid((byte[])searchResult.Properties["objectGuid"].Values[0]))
                {
                    IsDeleted = searchResult.IsDeleted
                };

                admObject = AdmObjectBinder.CreateAppropriateObject(objectInfo, objectClasses, searchResult);
            }

            if (pipelined)
            {
                var result = admObject.AsPipelined();

                // Copying property list is not necessary for read-only pipelined, but will be needed when pipeline update is enabled.
                AdmPropertyList.CopyPropertyList((IADsPropertyList)admObject, (IADsPropertyList)result);

                return result;
            }

            return admObject;
        }

        /// <summary>
        /// Binds to the object by the reference.
        /// </summary>
        /// <param name="objectReference">The object reference.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined">Determines whether pipelined update should be performed to save changes.</param>
        /// <param name="requiredAttributes">Array of attributes required by the caller.</param>
        /// <returns>The bound object.</returns>
        public static IAdmObject BindToObject(AdmObjectReference objectReference, ClientContext clientContext = null, bool pipelined = false, params string[] requiredAttributes)
        {
            if (objectReference == null)
            {
                throw new ArgumentNullException("objectReference");
            }

            // A reference that already carries a search result binds directly, with no further
            // lookup, and requiredAttributes is ignored on that path.
            if (objectReference.SearchResult != null)
            {
                return BindToObject(objectReference.SearchResult, clientContext, pipelined);
            }
            AdsPath adsPath;
            // Identifiers are tried in this order: DN first, then GUID, then SID. When the
            // reference holds none of them, the result is null rather than an exception.
            if (!string.IsNullOrEmpty(objectReference.ObjectDN))
            {
                adsPath = new AdsPath(null, objectReference.ObjectDN);
            }
            else if (!string.IsNullOrEmpty(objectReference.ObjectGuid))
            {
                adsPath = new AdsPath(new Guid(objectReference.ObjectGuid));
            }
            else if (!string.IsNullOrEmpty(objectReference.ObjectSid))
            {
                adsPath = new AdsPath("Adaxes", null, new Sid(objectReference.ObjectSid));
            }
            else
            {
                return null;
            }

            return BindToObject(adsPath, clientContext, pipelined, requiredAttributes);
        }

        /// <summary>
        /// Binds to the well-known container.
        /// </summary>
        /// <param name="alias">The alias of the container to bind to. Must be of a &quot;Namespaces&quot; or &quot;Custom&quot; category.</param>
        /// <returns>The bound object.</returns>
        public static IAdmObject BindToWellKnownContainer(string alias)
        {
            return BindToBackendContainer(alias, null, false, null);
        }

        /// <summary>
        /// Binds to the backend container.
        /// </summary>
        /// <param name="alias">The alias of the container to bind to. Must be of a &quot;Namespaces&quot; or &quot;Custom&quot; category.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined">Determines whether pipelined update should be performed to save changes.</param>
        /// <param name="requiredAttributes">Array of attributes required by the caller.</param>
        /// <returns>The bound object.</returns>
        public static IAdmObject BindToBackendContainer(string alias, ClientContext clientContext, bool pipelined, string[] requiredAttributes)
        {
            AdsPath adsPath = BackendInfo.GetContainerPath(alias);
            return BindToObject(adsPath, clientContext, pipelined, requiredAttributes);
        }

        /// <summary>
        /// Binds to the configuration set object.
        /// </summary>
        /// <param name="adsPath">The path of the object to load. Only distinguished name or guid AdsPath types are supported.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined">Determines whether pipelined update should be performed to save changes.</param>
        /// <param name="requiredAttributes">Array of attributes required by the caller.</param>
        /// <returns>The bound directory object.</returns>
        public static IAdmObject BindToConfigurationObject(AdsPath adsPath, ClientContext clientContext = null, bool pipelined = false, params string[] requiredAttributes)
        {
            if (adsPath == null) 
            {
                throw new ArgumentNullException("adsPath");
            }

            Daldalio.Adaxes.Directory.Criteria.Criteria criteria;
            // Only DN and GUID paths can be turned into a search filter; every other path type is
            // reported as not found.
            if (adsPath.PathType == AdsPathType.DN)
            {
                criteria = Daldalio.Adaxes.Directory.Criteria.Criteria.Create("distinguishedName", adsPath.DN, "*");
            }
            else if (adsPath.PathType == AdsPathType.Guid)
            {
                criteria = Daldalio.Adaxes.Directory.Criteria.Criteria.Create(adsPath.Guid);
            }
            else
            {
                throw new DirectoryObjectNotFoundException();
            }

            string[] requiredAttributesAll = AdsiHelper.MergeAttributeNames(requiredAttributes, "objectGuid", "objectClass");

            IAdmObject result;
            // The search runs under the configuration container with referrals off and a size
            // limit of 1, so the first match wins. If the filter matches nothing, binding fails
            // with not found.
            using (ISearchResultIterator iterator = new DirectorySearcherBuilder(clientContext, pipelined)
                .BaseObjectPath(BackendInfo.Instance.ConfigurationContainerPath)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                .Criteria(criteria)
                .SizeLimit(1)
                .AddPropertiesToLoad(requiredAttributesAll)
                .ReferralChasing(ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER)
                .Build()
                .ExecuteSearch())
            {
                AdmSearchResult[] searchResults = iterator.FetchAll();
                if (searchResults.Length == 0)
                {
                    throw new DirectoryObjectNotFoundException();
                }

                result = BindToObject(searchResults[0], clientContext, pipelined);
                return result;
            }
        }

        /// <summary>
        /// Binds to multiple objects by specifying their ADs paths. Elements of the <paramref name="objPaths"/> 
        /// that do not correspond to any object are skipped.
        /// </summary>
        /// <param name="objPaths">Paths of the objects to which you want to bind.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined">Determines whether pipelined update should be performed to save changes.</param>
        /// <param name="requiredAttributes">Array of attributes required by the caller.</param>
        /// <returns>A list of bound objects corresponding to the passed <paramref name="objPaths"/>.</returns>
        public static IList<IAdmObject> BindToObjects(ICollection<AdsPath> objPaths, ClientContext clientContext = null, bool pipelined = false, params string[] requiredAttributes)
        {
            if (objPaths == null)
            {
                throw new ArgumentNullException("objPaths");
            }

            bool fastBind = false;
            if (clientContext != null)
            {
                fastBind = ((clientContext.AuthOptions & ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND) != 0);
            }

            List<IAdmObject> result = new List<IAdmObject>();
            // Fast binding makes one container per path without checking that it exists, so the
            // output lines up one to one with the input, missing objects included.
            if (fastBind)
            {
                result.Capacity = objPaths.Count;
                foreach (AdsPath adsPath in objPaths)
                {
                    AdmObjectInfo objectInfo = new AdmObjectInfo(adsPath, true, clientContext, Guid.Empty);
                    AdmContainer admContainer = new AdmContainer(objectInfo, null);
                    result.Add(pipelined ? admContainer.AsPipelined() : admContainer);
                }
                return result;
            }

            // LocateMany needs indexed access; a collection that already provides it is used as is
            // and is not copied.
            IReadOnlyList<AdsPath> adsPaths = objPaths as IReadOnlyList<AdsPath> ?? objPaths.ToArray();

            string[] requiredAttributesMerged = AdsiHelper.MergeAttributeNames(
                requiredAttributes, "objectClass", "objectGuid");

            var locatedObjects = AdmObjectLocator.Instance.LocateMany(
                adsPaths, clientContext, pipelined, requiredAttributesMerged);

            foreach (AdmSearchResult objSearchResult in locatedObjects)
            {
                // Paths the locator could not resolve come back as null and are dropped, so the
                // result can be shorter than the input and indexes may not match.
                if (objSearchResult != null)
                {
                    result.Add(AdmObjectBinder.BindToObject(objSearchResult, clientContext, pipelined));
                }
            }

            return result;
        }

        internal static IAdmObject CreateAppropriateObject(AdmObjectInfo objectInfo, string[] objectClasses, AdmSearchResult entry)
        {
            if (objectClasses == null || objectClasses.Length == 0)
            {
                return new AdmContainer(objectInfo, entry);
            }

            // The last objectClass value is taken as the most derived class, which assumes the
            // directory returns the class chain ordered from base to leaf.
            string mostDerivedClass = objectClasses[objectClasses.Length - 1];

            // The two settings classes are built directly instead of through the metadata lookup
            // below.
            if (StringComparer.OrdinalIgnoreCase.Equals(mostDerivedClass, 
                "adm-ServiceSettings"))
            {
                return new AdmServiceSettings(objectInfo, entry);
            }
            if (StringComparer.OrdinalIgnoreCase.Equals(mostDerivedClass,
                "adm-ConfigurationSetSettings"))
            {
                return new AdmConfigurationSetSettings(objectInfo, entry);
            }
            System.Reflection.ConstructorInfo constructor = Metadata.ObjectTypeMetadataProvider.Get(mostDerivedClass)?.Constructor;
            if (constructor == null)
            {
                // by default treat as container to get a chnoice to edit overridden values
                return new AdmContainer(objectInfo, entry);
            }

            // Types found in metadata must expose a constructor taking (AdmObjectInfo,
            // AdmSearchResult) in that order.
            return (IAdmObject)constructor.Invoke(new object[] { objectInfo, entry });
        }
    }
}
