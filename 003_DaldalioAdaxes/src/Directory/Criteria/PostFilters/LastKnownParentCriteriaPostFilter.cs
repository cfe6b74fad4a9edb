using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory.Criteria.PostFilters;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.PostFilters
{
    /// <summary>
    /// Represents a criteria post filter 
    /// that checks if the last known parent of an entry is the directory tree node 
    /// specified by the given DN or one of its descendants.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    public class LastKnownParentCriteriaPostFilter: CriteriaPostFilter, ISerializable
    {
        /// <summary>
        /// Key used both when writing and reading the serialized form; both sides must agree on it.
        /// </summary>
        private const string baseObjectDNFieldName = "baseObjectDN";

        private static readonly string[] requiredProperties = new[] { "lastKnownParent" };

        private DN baseObjectDN;

        /// <summary>
        /// Initializes a new instance of the <see cref="LastKnownParentCriteriaPostFilter"/> class.
        /// </summary>
        /// <param name="baseObjectDN">The base object DN.</param>
        public LastKnownParentCriteriaPostFilter(string baseObjectDN)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(baseObjectDN, baseObjectDNFieldName);
            this.baseObjectDN = new DN(baseObjectDN);
        }

        protected LastKnownParentCriteriaPostFilter(SerializationInfo info, StreamingContext context)
        {
            ExceptionHelper.ThrowIfNull(info, "info");

            // Only the DN string is stored, and the DN is rebuilt from it on deserialization.
            this.baseObjectDN = new DN(info.GetString(baseObjectDNFieldName));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ExceptionHelper.ThrowIfNull(info, "info");
            info.AddValue(baseObjectDNFieldName, this.baseObjectDN.ToString());
        }

        public override string[] RequiredProperties => requiredProperties;

        /// <summary>
        /// Determines whether the specified search result matches the filter.
        /// </summary>
        /// <param name="searchResult">The search result.</param>
        /// <returns>
        ///   <c>true</c> if the <paramref name="searchResult"/> matches  the filter; <c>false</c> otherwise.
        /// </returns>
        public override bool IsMatch(AdmSearchResult searchResult)
        {
            string lastKnownParentValue = searchResult.GetPropertyValue("lastKnownParent", (string)null);

            // Entries with no lastKnownParent never match.
            if (lastKnownParentValue == null)
            {
                return false;
            }

            var dn = new DN(lastKnownParentValue);

            // The base node itself counts as a match, not only its descendants; for example, a
            // lastKnownParent equal to the base DN matches.
            return dn.IsDescendantOf(this.baseObjectDN) || dn.Equals(this.baseObjectDN);
        }

        public override CriteriaPostFilterDto ToDto()
        {
            return new LastKnownParentCriteriaPostFilterDto
            {
                BaseObjectDN = this.baseObjectDN.ToString()
            };
        }
    }
}
