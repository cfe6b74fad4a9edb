/*
 * Combines post-filters so that a search result passes only if every contained filter accepts it,
 * checking them in list order and stopping at the first rejection. Constructors skip null filters,
 * and an empty composite accepts everything. Its required properties are the case-insensitive
 * union of the children's, and ToDto converts each child in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Models.Directory.Criteria.PostFilters;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.PostFilters
{
    [CLSCompliant(false)]
    [Serializable]
    public class CompositeCriteriaPostFilter : CriteriaPostFilter
    {
        public CompositeCriteriaPostFilter()
        {
        }

        public CompositeCriteriaPostFilter(IEnumerable<CriteriaPostFilter> filters)
        {
            if (filters != null)
            {
                this.filters.AddRange(filters);
            }
        }

        public CompositeCriteriaPostFilter(CriteriaPostFilter filter1, CriteriaPostFilter filter2)
        {
            if (filter1 != null)
            {
                filters.Add(filter1);
            }

            if (filter2 != null)
            {
                filters.Add(filter2);
            }
        }

        public override string[] RequiredProperties
        {
            get
            {
                if (filters.Count == 0)
                {
                    return Array.Empty<string>();
                }

                // With a single child, its array is returned as is, with no merging or
                // deduplication.
                if (filters.Count == 1)
                {
                    return filters[0].RequiredProperties;
                }

                // The set ignores case, so "mail" from one filter and "Mail" from another become a
                // single entry.
                var requiredProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (var filter in filters)
                {
                    requiredProperties.UnionWith(filter.RequiredProperties);
                }

                return requiredProperties.ToArray();
            }
        }

        public override bool IsMatch(AdmSearchResult searchResult)
        {
            // A null result is rejected even when the list is empty.
            ExceptionHelper.ThrowIfNull(searchResult, nameof(searchResult));

            foreach (var filter in filters)
            {
                if (!filter.IsMatch(searchResult))
                {
                    return false;
                }
            }

            return true;
        }

        public override CriteriaPostFilterDto ToDto()
        {
            return new CompositeCriteriaPostFilterDto
            {
                Filters = filters.Select(filter => filter.ToDto()).ToArray()
            };
        }

        /// <summary>
        /// Exposes the live list, so filters added or removed here change matching,
        /// RequiredProperties and ToDto; nulls added this way are not skipped.
        /// </summary>
        public IList<CriteriaPostFilter> Filters => filters;

        private List<CriteriaPostFilter> filters = new List<CriteriaPostFilter>();
    }
}
