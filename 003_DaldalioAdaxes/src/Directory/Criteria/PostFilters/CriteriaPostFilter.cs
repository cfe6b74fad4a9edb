using System;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Models.Directory.Criteria.PostFilters;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.PostFilters
{
    /// <summary>
    /// Represets a post filter for a directory search.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    public abstract class CriteriaPostFilter
    {
        /// <summary>
        /// Gets the required property names that must be addded to the search definition.
        /// </summary>
        /// <value>
        /// The required property names.
        /// </value>
        public abstract string[] RequiredProperties { get; }

        /// <summary>
        /// Determines whether the specified search result matches the filter.
        /// </summary>
        /// <param name="searchResult">The search result.</param>
        /// <returns>
        ///   <c>true</c> if the <paramref name="searchResult"/> matches  the filter; <c>false</c> otherwise.
        /// </returns>
        public abstract bool IsMatch(AdmSearchResult searchResult);

        /// <summary>
        /// Converts this instance to its dto representation.
        /// </summary>
        /// <returns></returns>
        public abstract CriteriaPostFilterDto ToDto();

        /// <summary>
        /// Converts the specified dto to its <see cref="CriteriaPostFilter"/> instance counterpart.
        /// </summary>
        /// <param name="dto">The dto.</param>
        /// <returns></returns>
        public static CriteriaPostFilter FromDto(CriteriaPostFilterDto dto)
        {
            // Order matters only in that each branch is tried in turn; a dto type that matches
            // none of them falls through to the NotSupportedException at the end.
            ExceptionHelper.ThrowIfNull(dto, "dto");

            {
                var typedDto = dto as TotpEnrolledCriteriaPostFilterDto;
                if (typedDto != null)
                {
                    return new TotpEnrolledCriteriaPostFilter { Enrolled = typedDto.Enrolled };
                }
            }

            {
                var typedDto = dto as ResetMfaCriteriaPostFilterDto;
                if (typedDto != null)
                {
                    return new ResetMfaCriteriaPostFilter(typedDto.CanResetInM365, typedDto.CanResetInAdaxes);
                }
            }

            {
                var typedDto = dto as LastKnownParentCriteriaPostFilterDto;
                if (typedDto != null)
                {
                    return new LastKnownParentCriteriaPostFilter(typedDto.BaseObjectDN);
                }
            }

            {
                var typedDto = dto as MembershipTypeCriteriaPostFilterDto;
                if (typedDto != null)
                {
                    return new MembershipTypeCriteriaPostFilter { MembershipType = typedDto.MembershipType };
                }
            }

            {
                var typedDto = dto as CompositeCriteriaPostFilterDto;
                if (typedDto != null)
                {
                    // A composite dto with null Filters becomes a composite with no filters rather
                    // than failing.
                    var filters = Array.Empty<CriteriaPostFilter>();
                    if (typedDto.Filters != null)
                    {
                        // Each nested dto goes through FromDto again, so nested composites are
                        // rebuilt recursively and an unsupported nested type throws for the whole
                        // conversion.
                        filters = Array.ConvertAll(typedDto.Filters, FromDto);
                    }

                    return new CompositeCriteriaPostFilter(filters);
                }
            }

            // ExcludeObjectsCriteriaPostFilter has no dto form, so it never reaches this method
            // from a dto.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Combines the specified filters.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        public static CriteriaPostFilter Combine(CriteriaPostFilter x, CriteriaPostFilter y)
        {
            // Null means no post filter; two nulls stay null so callers can skip post filtering
            // entirely.
            if (x == null && y == null)
            {
                return null;
            }

            // Only when both filters exist is a composite built; otherwise the single non-null
            // filter is returned as is, with no wrapping.
            if (x != null && y != null)
            {
                return new CompositeCriteriaPostFilter(x, y);
            }

            return x ?? y;
        }
    }
}
