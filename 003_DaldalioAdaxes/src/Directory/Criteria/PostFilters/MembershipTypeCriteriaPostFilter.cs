using System;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Criteria.PostFilters;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.PostFilters
{
    /// <summary>
    /// Represents a post filter that checks if a group member record has a specified <see cref="T:Daldalio.Adaxes.Models.Directory.GroupMembershipType"/>.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    public class MembershipTypeCriteriaPostFilter : CriteriaPostFilter
    {
        private static readonly string[] requiredProperties = new[]
        {
            "adm-GroupMembershipType"
        };

        private GroupMembershipType membershipType;

        /// <summary>
        /// Gets the required property names that must be addded to the search definition.
        /// </summary>
        /// <value>
        /// The required property names.
        /// </value>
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

            // The stored integer is compared with the enum's numeric value, so the enum values
            // must stay in step with what the directory stores.
            var groupMembershipType = searchResult.GetValue<int>("adm-GroupMembershipType");

            return groupMembershipType == (int)this.membershipType;
        }

        public override CriteriaPostFilterDto ToDto()
        {
            return new MembershipTypeCriteriaPostFilterDto
            {
                MembershipType = this.membershipType,
            };
        }

        public GroupMembershipType MembershipType
        {
            get => this.membershipType;
            set => this.membershipType = value;
        }
    }
}
