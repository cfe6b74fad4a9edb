using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Provides utility methods for deleted objects.
    /// </summary>
    internal static class DeletedObjectsHelper
    {
        #region Private constants

        /// <summary>
        /// Represents a suffix that is added to the deleted object name.
        /// Although a deleted object is usually identified by its GUID, it also has a <c>distinguishedName</c> that is different from the <c>distinguishedName</c> of the original non-deleted object.
        /// The RDN component of the deleted object's <c>distinguishedName</c> (that is, the part before the first comma)
        /// is the GUID of the non-deleted object (<c>objectGUID</c>) plus "<c>\0ADEL:</c>" (backslash-zero-ADEL-colon) string.
        /// </summary>
        /// <example>
        /// "objName\0ADEL:11eb7353-e2e5-49b7-b690-38913a00e045"
        /// </example>
        internal const string DeletedObjectSuffix = @"\0ADEL:";

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the RDN of the deleted object <paramref name="deletedObject"/> 
        /// that it had before being deleted.
        /// </summary>
        /// <param name="deletedObject">
        /// Deleted object. Must be AD or ADAM object. 
        /// Must be bound and have a "<c>msDS-LastKnownRDN</c>" property.
        /// </param>
        /// <returns>
        /// If the object has a "<c>msDS-LastKnownRDN</c>" property, the property value concatenated with the DN leaf attribute type
        /// (e.g., "<c>cn</c>"); returns <see langword="null"/> if the deleted object is <see langword="null"/>.
        /// Otherwise (i.e., if the object has no such property), parses the RDN of the deleted object
        /// to obtain the RDN name from it; returns <see langword="null"/> if the deleted object is <see langword="null"/>.
        /// </returns>
        public static string GetLastKnownNameOfDeletedObject(IAdmObject deletedObject)
        {
            if (deletedObject == null)
            {
                return null;
            }

            // An empty string default makes a missing attribute and an empty value take the same
            // path.
            string rdn = AdsiHelper.GetAttributeValue<string>(deletedObject, "msDS-LastKnownRDN", string.Empty);

            if (!string.IsNullOrEmpty(rdn))
            {
                // Rebuilds a full RDN, e.g. type "cn" and value "objName" give "cn=objName".
                return new Rdn(deletedObject.ObjectInfo.DN.Leaf.Type, rdn).ToString();
            }

            // Without msDS-LastKnownRDN the name is taken from the current leaf and the deletion
            // suffix is cut off.
            rdn = deletedObject.ObjectInfo.DN.Leaf.ToString();

            string name = RemoveDeletedObjectSuffixFromRdn(rdn);

            return name;
        }

        /// <summary>
        /// Returns the new <c>distinguishedName</c> of the object <paramref name="obj"/> 
        /// that it had before being deleted.
        /// </summary>
        /// <param name="obj">
        /// Deleted object. Must be AD or ADAM object. 
        /// Should be found by enumerating the <c>cn=Deleted Objects</c> container 
        /// or by using a virtual list view, i. e. <see cref="DirectorySearcher.VirtualRoot"/> must be <see langword="true"/>.
        /// Must be bound and have a <c>lastKnownParent</c> property.
        /// </param>
        /// <returns>
        /// A new <c>distinguishedName</c> of <paramref name="obj"/>; 
        /// returns <see langword="null"/> if <paramref name="obj"/> is <see langword="null"/>; 
        /// returns an empty string if <paramref name="obj"/> is not in the <c>cn=Deleted Objects</c> container 
        /// or is not found using a virtual list view (i. e. if <paramref name="obj"/> is not a deleted object).
        /// </returns>
        public static string BuildObjectDnBeforeItWasDeleted(IAdmObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            // Only objects reached through an override path are treated as deleted; any other
            // yields an empty string.
            if (obj.ObjectInfo.Path.PathType != AdsPathType.Override)
            {
                return string.Empty;
            }

            string rdn = GetLastKnownNameOfDeletedObject(obj);

            string parentDn = AdsiHelper.GetAttributeValue<string>(obj, "lastKnownParent", string.Empty);
            if (string.IsNullOrEmpty(parentDn))
            {
                // Falls back to the parent path when lastKnownParent is missing, which may still
                // carry a deletion suffix.
                parentDn = new AdsPath(obj.Parent).DN;
            }

            DN parent = new DN(parentDn);
            // The parent may itself be deleted, so its leaf is stripped of the suffix too.
            string parentName = RemoveDeletedObjectSuffixFromRdn(parent.Leaf.ToString());

            DN objDn = new DN(parent.Parent);
            // Leaves are added parent first, then the object, e.g. grandparent DN, then
            // "cn=Parent", then "cn=objName".
            objDn.AddLeaf(parentName);
            objDn.AddLeaf(rdn);

            return objDn.ToString();
        }

        /// <summary>
        /// Performs virtual list view search of a deleted object with the specified GUID.
        /// </summary>
        /// <param name="objectGuid">
        /// GUID (Globally Unique Identifier) of the deleted object to find.
        /// </param>
        /// <returns>
        /// <see cref="AdmSearchResult"/> of the deleted object; <see langword="null"/> if the object is not found.
        /// </returns>
        /// <remarks>
        /// Deleted objects are identified by their GUIDs.
        /// </remarks>
        public static AdmSearchResult FindDeletedObjectByGuid(Guid objectGuid)
        {
            // The GUID bytes are escaped for an LDAP filter, in the byte order ToByteArray yields.
            string objectGuidString = Transform.ToRfc2254HexString(objectGuid.ToByteArray());

            string filter = "(objectGuid=" + objectGuidString + ")";
            DirectorySearcher directorySearcher = new DirectorySearcher(null, false);

            directorySearcher.SearchParameters.Filter = filter;
            // Referrals are not chased, so only the queried server answers.
            directorySearcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;

            // search the whole subtree
            directorySearcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

            // search for a tombstone
            directorySearcher.Tombstone = true;

            // use virtual list view
            directorySearcher.VirtualRoot = true;

            // at first, perform search using virtual list view
            using (IEnumerator<AdmSearchResult> deletedObjectSearchEnumerator = directorySearcher.GetEnumerator())
            {
                // Only the first match is used; GUIDs are expected to be unique.
                if (deletedObjectSearchEnumerator.MoveNext())
                {
                    return deletedObjectSearchEnumerator.Current;
                }
            }

            // if nothing found - attach to any writable DC, and locate the deleted object again
            directorySearcher.VirtualRoot = false;

            // first, locate a writable domain controller
            string partitionDnString = BackendInfo.Current.ReplicatedPartition.PartitionPath.DN;
            // The partition DN picks the server that holds a replica of it.
            string serverDnsName = DirectoryObjectInfo.GetObjectReplicaServerName(new DN(partitionDnString));

            // build path
            AdsPath deletedObjectPath = new AdsPath("Adaxes", serverDnsName, partitionDnString);

            // base the search on the specified object
            directorySearcher.BaseObjectPath = deletedObjectPath.ToString();

            // perform search in the DC
            using (IEnumerator<AdmSearchResult> deletedObjectSearchEnumerator = directorySearcher.GetEnumerator())
            {
                if (deletedObjectSearchEnumerator.MoveNext())
                {
                    return deletedObjectSearchEnumerator.Current;
                }
            }

            // Null when neither search finds the object.
            return null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Removes "<c>\0ADEL:GUID</c>" string from the end of the RDN <paramref name="rdn"/> of the deleted object.
        /// </summary>
        /// <param name="rdn">RDN of the deleted object without attribute type.</param>
        /// <returns>A new RDN without "<c>\0ADEL:GUID</c>" string. </returns>
        private static string RemoveDeletedObjectSuffixFromRdn(string rdn)
        {
            // a deleted object is usually identified by its GUID, it also has a distinguishedName that is different from the distinguishedName of the original non-deleted object
            // the RDN component of the deleted object's distinguishedName (that is, the part before the first comma) 
            // is the GUID of the non-deleted object (objectGUID) plus "\0ADEL:" string
            // for example: objName\0ADEL:11eb7353-e2e5-49b7-b690-38913a00e045

            if (!string.IsNullOrEmpty(rdn))
            {
                int suffixIndex = rdn.IndexOf(DeletedObjectSuffix, StringComparison.Ordinal);
                // The index must be above zero, so an RDN that starts with the suffix is returned
                // unchanged.
                if (suffixIndex > 0)
                {
                    return rdn.Substring(0, suffixIndex);
                }
            }

            return rdn;
        }

        #endregion
    }
}
