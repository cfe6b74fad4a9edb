using System;

namespace Daldalio.Adaxes.Models.Directory.Criteria
{
    /// <summary>
    /// Serializable version of <see cref="ObjectTypeCriteria"/>
    /// </summary>
    [Serializable]
    public class ObjectTypeCriteriaDto
    {
        /// <summary>
        /// Object type name
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Criteria item, where conditions of object type are saved
        /// </summary>
        public CompoundCriteriaItemDto Items { get; set; }
    }
}
