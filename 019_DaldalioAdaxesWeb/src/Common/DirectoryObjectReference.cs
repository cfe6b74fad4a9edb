using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Web.Common
{
    /// <summary>
    /// This class wraps an <see cref="IAdmObjectReference"/> object
    /// </summary>
    public class DirectoryObjectReference
    {
        /// <summary>
        /// Stays non-null once constructed; every getter below reads it without a check.
        /// </summary>
        private IAdmObjectReference objectReference;
        /// <summary>
        /// Null when the reference has no search result or reading it failed; getters then fall
        /// back to the reference itself or return null.
        /// </summary>
        private DirectoryObjectInfo objectInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectReference"/> class.
        /// </summary>
        /// <param name="admObjectReference">The IAdmObjectReference object.</param>
        public DirectoryObjectReference(IAdmObjectReference admObjectReference)
        {
            if (admObjectReference == null)
            {
                throw new ArgumentNullException("admObjectReference");
            }

            objectReference = admObjectReference;
            // Reading the search result can fail with a directory COM error; the wrapper is still
            // built so the object shows with reduced detail instead of failing the whole list.
            try
            {
                IAdmSearchResult searchResult = objectReference.SearchResult;
                if (searchResult != null)
                {
                    objectInfo = new DirectoryObjectInfo(searchResult);
                }
            }
            catch (DirectoryComException)
            {
                objectInfo = null;
            }
        }

        /// <summary>
        /// The nearest service of the current request, which the reference's display names are
        /// built with.
        /// </summary>
        private static Interop.Adsi.PersistentObjects.IAdmServiceContext ServiceContext
        {
            get
            {
                IHttpContext context = HttpContextImpl.GetCurrent(System.Web.HttpContext.Current);
                return (Interop.Adsi.PersistentObjects.IAdmServiceContext)AdaxesServiceFactory.Instance.GetNearestService(context);
            }
        }

        /// <summary>
        /// Gets the object identifier.
        /// </summary>
        /// <value>The object identifier.</value>
        public string Identifier
        {
            get { return objectReference.Identifier; }
        }

        /// <summary>
        /// Gets the name of the object.
        /// </summary>
        /// <value>The name of the object.</value>
        public string Name
        {
            get { return objectReference.GetDisplayName(ServiceContext, false); }
        }

        /// <summary>
        /// Gets the full name of the object.
        /// </summary>
        /// <value>The full name of the object.</value>
        public string FullName
        {
            get
            {
                // Use distinguishedName as fullName is always good.
                if (objectInfo != null && objectInfo.Path.PathType == AdsPathType.DN)
                {
                    DN dn = new DN(objectInfo.Path.DN);
                    return AdsiHelper.GetObjectFullName(dn);
                }
                else
                {
                    return objectReference.GetDisplayName(ServiceContext, false);
                }
            }
        }

        /// <summary>
        /// Gets the detailed name of the object.
        /// </summary>
        /// <value>The detailed name of the object.</value>
        public string DetailedDisplayName
        {
            get
            {
                return objectReference.GetDisplayName(ServiceContext, true);
            }
        }

        /// <summary>
        /// Gets the ADSI path of the object.
        /// </summary>
        /// <value>The ADSI path of the object.</value>
        public AdsPath Path
        {
            get
            {
                if (objectInfo != null)
                {
                    return objectInfo.Path;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the display name of the parent of the object.
        /// </summary>
        /// <value>The display name of the parent of the object.</value>
        public string ParentDisplayName
        {
            get
            {
                if (objectInfo != null)
                {
                    return objectInfo.BuildParentDisplayName();
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the icon representing this object.
        /// </summary>
        /// <value>The icon representing this object.</value>
        public string Icon
        {
            get
            {
                // Order matters: the cached icon of a known object wins, then the well-known
                // principal icon by SID, then the generic unknown icon.
                if (objectInfo != null)
                {
                    return objectInfo.Icons.Small;
                }

                // An empty SID is skipped so that no Sid is built from it.
                if (!string.IsNullOrEmpty(objectReference.ObjectSid))
                {
                    Sid objectSid = new Sid(objectReference.ObjectSid);
                    if (WellKnownSecurityPrincipalInfo.IsWellKnown(objectSid))
                    {
                        return "wkprincipals.small.png";
                    }
                }

                return "unknown.small.png";
            }
        }

        /// <summary>
        /// Gets a SID of the object wrapped (if any).
        /// </summary>
        public string ObjectSid
        {
            get { return objectReference.ObjectSid; }
        }

        /// <summary>
        /// Gets a GUID of the referenced object.
        /// </summary>
        public string ObjectGuid
        {
            get { return this.objectReference.ObjectGuid; }
        }

        /// <summary>
        /// Indicates whether reference relates to a real directory object.
        /// </summary>
        public bool IsReferenceToRealADObject
        {
            get
            {
                return objectReference.IsRealObject;
            }
        }

        /// <summary>
        /// Gets the property value.
        /// </summary>
        /// <typeparam name="T">Type of a property.</typeparam>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <returns>Property value, if it exists, or default(T) - otherwise.</returns>
        public T GetPropertyValue<T>(string attributeName)
        {
            if (objectInfo == null)
            {
                return default(T);
            }

            // A failed directory read is treated like a missing property and yields default(T),
            // the same as having no object info.
            try
            {
                return objectInfo.GetPropertyValue<T>(attributeName);
            }
            catch (DirectoryComException)
            {
            }

            return default(T);
        }

        #region Static

        /// <summary>
        /// Gets the directory object references.
        /// </summary>
        /// <param name="objectReferenceCollection">The object reference collection.</param>
        /// <returns>Array of DirectoryObjectReferences.</returns>
        public static DirectoryObjectReference[] GetDirectoryObjectReferences(IAdmObjectReferenceModificationCollection objectReferenceCollection)
        {
            if (objectReferenceCollection == null)
            {
                throw new ArgumentNullException("objectReferenceCollection");
            }

            int collectionCount = objectReferenceCollection.Count;
            DirectoryObjectReference[] objectReferences = new DirectoryObjectReference[collectionCount];

            // Enumerate collection.
            for (int i = 0; i < collectionCount; i++)
            {
                // The operation kind is required by the call signature but is not used; added and
                // removed entries are wrapped alike.
                ADS_PROPERTY_OPERATION_ENUM operation;
                IAdmObjectReference admObjectReference = objectReferenceCollection.GetItem(i, out operation);

                objectReferences[i] = new DirectoryObjectReference(admObjectReference);
            }

            return objectReferences;
        }

        /// <summary>
        /// Gets the directory object references.
        /// </summary>
        /// <param name="objectReferenceArray">The object reference collection.</param>
        /// <returns>Array of DirectoryObjectReferences.</returns>
        public static DirectoryObjectReference[] GetDirectoryObjectReferences(IAdmObjectReference[] objectReferenceArray)
        {
            if (objectReferenceArray == null)
            {
                throw new ArgumentNullException("objectReferenceArray");
            }

            // The result has the same length and order as the input; a null element makes the
            // constructor throw ArgumentNullException.
            int arrayCount = objectReferenceArray.Length;
            DirectoryObjectReference[] objectReferences = new DirectoryObjectReference[arrayCount];

            // Enumerate collection.
            for (int i = 0; i < arrayCount; i++)
            {
                // Each element queries its search result once, here, when it is wrapped.
                objectReferences[i] = new DirectoryObjectReference(objectReferenceArray[i]);
            }
            return objectReferences;
        }
        #endregion
    }
}
