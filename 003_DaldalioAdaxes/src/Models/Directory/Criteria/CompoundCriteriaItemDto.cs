using System;

using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Models.Directory.Criteria
{
    /// <summary>
    /// Serializable version of <see cref="CompoundCriteriaItem"/>
    /// </summary>
    [Serializable]
    public class CompoundCriteriaItemDto : CriteriaItemDtoBase
    {
        /// <inheritdoc/>
        public override CriteriaItemType Type => CriteriaItemType.Compound;

        /// <summary>
        /// Array of criteria items
        /// </summary>
        public CriteriaItemDtoBase[] Items { get; set; }

        /// <summary>
        /// Logical operator of item
        /// </summary>
        public LogicalOperator LogicalOperator { get; set; }
    }
}
