namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System;
	using System.Collections.Generic;
	using System.Net;

	using Daldalio.Adaxes.AccessControl;
	using Daldalio.Adaxes.Adsi.Exchange.Configuration;
	using Daldalio.Adaxes.Adsi.Search;
	using Daldalio.Adaxes.Interop;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Ldap;
	using Daldalio.Adaxes.Utils;

	//*******************************************************************
    // AdmObjectReferenceConverterFactory (abstract)
    //*******************************************************************

    /// <summary>
    /// Represents instumentation that is connected to a certain Exchange API and supports creation of <see cref="AdmObjectReference"/>s on that API.
    /// </summary>
    internal abstract class AdmObjectReferenceConverterFactory : IAdmObjectReferenceConverterFactory
    {
        #region IAdmObjectReferenceConverterFactory

        public abstract IAdmObjectReferenceConverter CreateObjectReferenceProvider(ExchangeOrganization organization,
                                                                                   NetworkCredential credential);

        public abstract IAdmObjectReferenceConverter CreatePrincipalReferenceProvider(ExchangeOrganization organization,
                                                                                      NetworkCredential credential);
        #endregion

		//*******************************************************************
        // ObjectReferenceConverter
        //*******************************************************************

        /// <summary>
        /// Represents the set of methods required to build <see cref="AdmObjectReference"/>s.
        /// </summary>
        protected abstract class AdmObjectReferenceConverter : IAdmObjectReferenceConverter
        {
            /// <summary>
            /// Maps API-specific object identifiers with the <see cref="Adsi.AdmObjectReference"/>s they represent. The mappings may be unresolved yet.
            /// </summary>
            private Dictionary<string, AdmObjectReference> resolvingMap =
                    new Dictionary<string,AdmObjectReference>(StringComparer.OrdinalIgnoreCase);

            #region Methods

            /// <summary>
            /// Resolves all the Exchange-specific object identifiers that were added with <see cref="AddApiSpecificObjectId"/> and that came from target objects.
            /// </summary>
            public abstract void ConvertAllToObjectReferences();

            /// <summary>
            /// Adds an API-specific object identifier to a pool of identifiers that are to be resolved into <see cref="AdmObjectReference"/> instances.
            /// It is ensured that duplicate identifiers will be resolved just once.
            /// </summary>
            /// <param name="objectId">
            /// A non_null identifier representing an object stored in the underlying Exchange API.
            /// </param>
            public void AddApiSpecificObjectId(string objectId)
            {
                // The map compares keys ignoring case, so "CN=A" and "cn=a" count as one entry and
                // are resolved only once. A null value marks an identifier that is still waiting
                // to be resolved.
                if (!resolvingMap.ContainsKey(objectId))
                {
                    resolvingMap.Add(objectId, null);
                }
            }

            /// <summary>
            /// Attempts to retrieve an <see cref="AdmObjectReference"/> when the object was previously created with the object ID provided.
            /// See also <seealso cref="ConvertToApiSpecificObjectId"/> for details.
            /// </summary>
            /// <param name="objectId">
            /// A non_null identifier of an object that was previously converted into an <see cref="AdmObjectReference"/>.
            /// The <see cref="AdmObjectReference"/> was then converted into an API-identifier which is provided to the method.
            /// </param>
            /// <param name="objectReference">
            /// <see cref="AdmObjectReference"/> which was created with the given <paramref name="objectId"/>, if the method completed successfully.
            /// Otherwise <see langword="null"/>.
            /// </param>
            /// <returns>
            /// <see langword="true"/> if <paramref name="objectReference"/> was computed successfully; otherwise <see langword="false"/>.
            /// </returns>
            public bool TryGetObjectReference(string objectId, out AdmObjectReference objectReference)
            {
                // An identifier that was never added and one that was added but not yet resolved
                // both give false. A caller cannot tell these two cases apart.
                if (!resolvingMap.TryGetValue(objectId, out objectReference))
                {
                    return false;
                }
                return (objectReference != null);
            }

            /// <summary>
            /// Converts a given object reference into an API-specific object identifier.
            /// </summary>
            /// <param name="objectReference">
            /// An <see cref="AdmObjectReference"/> that is to be converted. It must have at least one non_null &amp; non_empty identification object,
            /// and it is advised to provide all identification objects so that the result is the best possible.
            /// </param>
            /// <returns>
            /// A non_null &amp; non_empty API-specific identifier that represents the object.
            /// All ties to the original are to be made before returning from this method.
            /// </returns>
            public virtual string ConvertToApiSpecificObjectId(AdmObjectReference objectReference)
            {
                if (objectReference == null)
                {
                    return null;
                }

                // The DN is checked first and the GUID last. The first non-empty identifier wins,
                // so changing this order changes the string Exchange receives for the same object.
                if (!string.IsNullOrEmpty(objectReference.ObjectDN))
                {
                    return objectReference.ObjectDN;
                }
                // A search result counts only when its path is LDAP. A DN can be read only from an
                // LDAP path, so a result with any other path type falls through to the SID check.
                if (objectReference.SearchResult != null && objectReference.SearchResult.AdsPath.PathType == AdsPathType.DN)
                {
                    return objectReference.SearchResult.AdsPath.DN;
                }
                if (!string.IsNullOrEmpty(objectReference.ObjectSid))
                {
                    return objectReference.ObjectSid;
                }
                if (!string.IsNullOrEmpty(objectReference.ObjectGuid))
                {
                    return objectReference.ObjectGuid;
                }
                if (!string.IsNullOrEmpty(objectReference.UnknownObjectId))
                {
                    return objectReference.UnknownObjectId;
                }
                // Returns null when no identifier is present, even though the contract promises a
                // non-empty result. Callers must be ready to handle null here.
                return null;
            }
            #endregion

            #region Protected

            /// <summary>
            /// Gets a view over the dictionary that maps object IDs to successful object conversion attempts.
            /// </summary>
            protected Dictionary<string, AdmObjectReference> ResolvingMap
            {
                get
                {
                    return resolvingMap;
                }
            }

            /// <summary>
            /// Gets the list of unknown object names based upon the internal resolving map.
            /// </summary>
            protected List<string> GetUnresolvedNames()
            {
                // A name whose value is already set is skipped. This way, calling ConvertAll*
                // again only retries the names that failed before.
                List<string> unresolvedNames = new List<string>(ResolvingMap.Count);
                foreach (KeyValuePair<string, AdmObjectReference> pair in ResolvingMap)
                {
                    if (pair.Value == null)
                    {
                        unresolvedNames.Add(pair.Key);
                    }
                }
                return unresolvedNames;
            }
            #endregion
        }
    }
}
