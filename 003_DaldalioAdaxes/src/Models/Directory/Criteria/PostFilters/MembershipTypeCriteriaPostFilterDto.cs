/*
 * Post-filter data holding a group membership type. The base class registers this type for
 * polymorphic JSON under the "MembershipType" discriminator.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory.Criteria.PostFilters
{
    [Serializable]
    [CLSCompliant(false)]
    public class MembershipTypeCriteriaPostFilterDto : CriteriaPostFilterDto
    {
        public const string TypeName = "MembershipType";

        /// <inheritdoc/>
        public override string Type => TypeName;

        public GroupMembershipType MembershipType { get; set; }
    }
}
