/*
 * Accepts search results whose lastKnownParent value lies at or below a given base DN. IsMatch
 * first checks that every required attribute is present, and then parses the first lastKnownParent
 * value as a DN and compares it with the stored base DN. The base DN is kept parsed and is
 * serialized as its string form under one key, which the serialization constructor parses again.
 */
using System.Runtime.Serialization;
using System.Security.Permissions;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    [System.Serializable]
    class DirectorySearchResultDeletedObjectsFilter : DirectorySearchResultFilter, ISerializable
    {
        private readonly DN baseObjectDn;

        /// <summary>
        /// The single entry is the lastKnownParent constant declared further down; because it is a
        /// const, the initializer can use it regardless of declaration order.
        /// </summary>
        private static readonly string[] requiredAttributes = new string[]{
            lastKnownParent
        };

        public DirectorySearchResultDeletedObjectsFilter(string baseObjectDn)
        {
            if (baseObjectDn == null) {
                throw new System.ArgumentNullException("baseObjectDn");
            }

            this.baseObjectDn = new DN(baseObjectDn);
        }

        #region Serialization

        private const string dnFieldName = "baseObjectDN";
        private const string lastKnownParent = "lastKnownParent";

        protected DirectorySearchResultDeletedObjectsFilter(
            SerializationInfo info, StreamingContext context)
        {
            if (info == null) {
                throw new System.ArgumentNullException("info");
            }

            // Reads the string that GetObjectData wrote under dnFieldName and turns it back into a
            // DN.
            this.baseObjectDn = new DN(info.GetString(dnFieldName));
        }

        public void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            if (info == null) {
                throw new System.ArgumentNullException("info");
            }

            info.AddValue(dnFieldName, this.baseObjectDn.ToString());
        }

        #endregion

        public override string[] RequiredAttributes
        {
            get { return requiredAttributes; }
        }

        public override bool IsMatch(AdmSearchResult searchResult)
        {
            // A result that lacks lastKnownParent never matches, whatever its other properties
            // are.
            if (!IsRequiredAttributesLoaded(searchResult)) {
                return false;
            }

            return IsFromBaseContainer(searchResult);
        }

        private bool IsRequiredAttributesLoaded(AdmSearchResult searchResult)
        {
            for (int i = 0; i < RequiredAttributes.Length; ++i) {
                string requiredProperty = RequiredAttributes[i];
                if (!searchResult.ContainsProperty(requiredProperty)) {
                    return false;
                }
            }

            return true;
        }

        private bool IsFromBaseContainer(AdmSearchResult searchResult)
        {
            object property = AdmSearchResult.ExtractValue(searchResult, lastKnownParent);
            // If the property is loaded but has no values, ExtractValue returns null and the
            // result does not match.
            if (property != null) {
                var lastKnownParentDn = new DN(property.ToString());
                // A parent equal to the base DN matches through Equals; any other parent matches
                // only when IsDescendantOf reports that it lies under the base.
                if (lastKnownParentDn.IsDescendantOf(this.baseObjectDn)
                    || lastKnownParentDn.Equals(this.baseObjectDn))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
