using System;

namespace Daldalio.Adaxes.Models.Directory.Criteria.PostFilters
{
    /// <summary>
    /// Serializable version of <see cref="CompositeCriteriaPostFilter"/>
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    public class CompositeCriteriaPostFilterDto : CriteriaPostFilterDto
    {
        /// <summary>
        /// This value is the JSON type discriminator registered on CriteriaPostFilterDto. Renaming
        /// it breaks deserialization of stored composite filters.
        /// </summary>
        public const string TypeName = "Composite";

        /// <inheritdoc/>
        public override string Type => TypeName;

        /// <summary>
        /// The children filters
        /// </summary>
        public CriteriaPostFilterDto[] Filters { get; set; }
    }
}
