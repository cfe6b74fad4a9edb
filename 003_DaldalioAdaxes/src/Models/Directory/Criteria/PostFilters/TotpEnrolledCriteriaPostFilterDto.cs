/*
 * Post-filter data with a single Enrolled flag. The base class registers this type for polymorphic
 * JSON under the "TotpEnrolled" discriminator.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory.Criteria.PostFilters
{
    [Serializable]
    [CLSCompliant(false)]
    public class TotpEnrolledCriteriaPostFilterDto : CriteriaPostFilterDto
    {
        public const string TypeName = "TotpEnrolled";

        /// <inheritdoc/>
        public override string Type => TypeName;

        public bool Enrolled { get; set; }
    }
}
