using System;

using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Models.Directory.Criteria
{
    /// <summary>
    /// Serializable version of <see cref="CriteriaItemBase"/>
    /// </summary>
    [Serializable]
    public class AdvancedCriteriaItemDto : CriteriaItemDtoBase
    {
        /// <inheritdoc/>
        public override CriteriaItemType Type => CriteriaItemType.Advanced;

        /// <summary>
        /// LDAP filter
        /// </summary>
        public string LdapFilter { get; set; }
    }
}
