using System;
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Models.Directory.Criteria
{
    /// <summary>
    /// Serializable version of <see cref="CriteriaItemBase"/>
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(LegacyPolymorphicJsonConverter<CriteriaItemDtoBase, IStronglyTypedCriteriaItem>))]
    public abstract class CriteriaItemDtoBase : IStronglyTypedCriteriaItem
    {
        /// <summary>
        /// Type of a criteria item
        /// </summary>
        [LegacyTypeDiscriminator]
        public abstract CriteriaItemType Type { get; }
    }
}
