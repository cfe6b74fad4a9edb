using System;

using Daldalio.Adaxes.Models.Directory.Criteria.PostFilters;

namespace Daldalio.Adaxes.Models.Directory.Criteria
{
    /// <summary>
    /// Serializable version of <see cref="IBaseCriteria"/>
    /// </summary>
    [Serializable]
    public class CriteriaDto
    {
        /// <summary>
        /// Object types, where criteria apply
        /// </summary>
        public ObjectTypeCriteriaDto[] ObjectTypes { get; set; }

        /// <summary>
        /// Additional post filters
        /// </summary>
        [CLSCompliant(false)]
        public CriteriaPostFilterDto PostFilter { get; set; }
    }
}
