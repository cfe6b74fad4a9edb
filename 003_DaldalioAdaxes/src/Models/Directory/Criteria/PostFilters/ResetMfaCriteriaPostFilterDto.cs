/*
 * Post-filter data with two flags, one for resetting in M365 and one for resetting in Adaxes. The
 * base class registers it under the "ResetMfa" discriminator.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory.Criteria.PostFilters
{
    [Serializable]
    [CLSCompliant(false)]
    public class ResetMfaCriteriaPostFilterDto : CriteriaPostFilterDto
    {
        public const string TypeName = "ResetMfa";

        /// <inheritdoc/>
        public override string Type => TypeName;

        public bool CanResetInM365 { get; set; }

        public bool CanResetInAdaxes { get; set; }
    }
}
