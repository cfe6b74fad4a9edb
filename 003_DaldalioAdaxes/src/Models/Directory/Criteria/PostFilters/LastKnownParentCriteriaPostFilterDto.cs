/*
 * Post-filter data holding a base object DN. The base class registers this type for polymorphic
 * JSON under the "LastKnownParent" discriminator.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory.Criteria.PostFilters
{
    [Serializable]
    [CLSCompliant(false)]
    public class LastKnownParentCriteriaPostFilterDto : CriteriaPostFilterDto
    {
        public const string TypeName = "LastKnownParent";

        /// <inheritdoc/>
        public override string Type => TypeName;

        public string BaseObjectDN { get; set; }
    }
}
