using System;

using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Models.Directory.Criteria
{
    /// <summary>
    /// Serializable version of <see cref="SimpleCriteriaItem"/>
    /// </summary>
    [Serializable]
    public class SimpleCriteriaItemDto : CriteriaItemDtoBase
    {
        /// <inheritdoc/>
        public override CriteriaItemType Type => CriteriaItemType.Simple;

        /// <summary>
        /// Property
        /// </summary>
        public string Property { get; set; }

        /// <summary>
        /// Operator
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// Array of values
        /// </summary>
        public DirectoryValueDto[] Values { get; set; }

        /// <summary>
        /// Logical operator of value
        /// </summary>
        public LogicalOperator ValueLogicalOperator { get; set; }
    }
}
