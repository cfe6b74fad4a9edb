/*
 * Holds a criteria item defined by a raw LDAP filter string. It is exposed through both the
 * interop advanced-item interface and the shared criteria base. Cloning, DTO conversion and the
 * fluent setter all copy the one filter field, so a null filter stays null through every round
 * trip.
 */
namespace Daldalio.Adaxes.Directory.Criteria
{
    using System;
    using Models.Directory.Criteria;

    [Serializable]
    public sealed class AdvancedCriteriaItem : CriteriaItem, Interop.Adsi.Criteria.IAdmAdvancedCriteriaItem
    {
        private string? ldapFilter;

        // IAdmAdvancedCriteriaItem

        public string? LdapFilter
        {
            get => ldapFilter;
            set => ldapFilter = value;
        }

        // CriteriaItem

        public override CriteriaItemType ItemType => CriteriaItemType.Advanced;

        public override CriteriaItem Clone()
        {
            return new AdvancedCriteriaItem
            {
                LdapFilter = ldapFilter
            };
        }

        internal override void AcceptVisitor(CriteriaVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override CriteriaItemDtoBase ToDto()
        {
            return new AdvancedCriteriaItemDto
            {
                LdapFilter = LdapFilter
            };
        }

        public override void FromDto(CriteriaItemDtoBase dto)
        {
            if (dto == null)
                throw new ArgumentNullException(nameof(dto));

            // The cast throws InvalidCastException if the DTO belongs to another criteria kind, so
            // callers must pair each DTO with an item of matching type.
            var advancedCriteriaItemDto = (AdvancedCriteriaItemDto)dto;

            LdapFilter = advancedCriteriaItemDto.LdapFilter;
        }

        // implementation

        public AdvancedCriteriaItem SetLdapFilter(string? value)
        {
            ldapFilter = value;
            return this;
        }
    }
}
