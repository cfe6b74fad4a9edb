/*
 * Rejects search results whose objectGuid is in a given set, while keeping results that have no
 * GUID. It asks the search to load objectGuid. It has no DTO form, so ToDto throws
 * NotSupportedException and CriteriaPostFilter.FromDto cannot produce it.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Models.Directory.Criteria.PostFilters;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.PostFilters
{
    [Serializable]
    [CLSCompliant(false)]
    public class ExcludeObjectsCriteriaPostFilter : CriteriaPostFilter
    {
        private HashSet<Guid> objectGuids;

        public ExcludeObjectsCriteriaPostFilter(HashSet<Guid> objectGuids)
        {
            // The set is kept by reference, so later changes the caller makes to it affect
            // matching.
            this.objectGuids = objectGuids;
        }

        private static readonly string[] requiredProperties = new[]
        {
            "objectGuid"
        };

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
            ExceptionHelper.ThrowIfNull(searchResult, "searchResult");

            Guid? objectGuid = searchResult.GetObjectGuid();

            // A result without a GUID cannot be compared with the set, so it counts as a match and
            // is kept.
            if (!objectGuid.HasValue)
            {
                return true;
            }

            return !this.objectGuids.Contains(objectGuid.Value);
        }

        public override CriteriaPostFilterDto ToDto()
        {
            throw new NotSupportedException();
        }
    }
}
