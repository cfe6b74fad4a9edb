/*
 * Maps the scope bits of the groupType attribute to and from ADGroupScope. Reading tests the
 * domain-local, global and universal bits in that order and falls back to DomainLocal. Searching
 * builds a bitwise-AND match on the single scope bit, negated for Ne. Writing hands a mask of all
 * three scope bits plus the chosen bit to a mask modification, so the other bits in groupType sit
 * outside the mask.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PowerShellModule.Directory.Filter;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    internal class GroupScopePropertyValueProcessor : FlagsPropertyValueProcessor<ADGroupScope>
    {
        public GroupScopePropertyValueProcessor()
            : base("groupType")
        {
        }
        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            // An ADGroupScope passes through unchanged. Strings are parsed by member name ignoring
            // case, so "global" yields Global, and an unknown name makes Enum.Parse throw
            // ArgumentException; any other type throws NotSupportedException.
            if (arbitraryValue.GetType() == typeof(ADGroupScope))
            {
                return (ADGroupScope)arbitraryValue;
            }

            string textValue = arbitraryValue as string;
            if (textValue != null)
            {
                return (ADGroupScope)Enum.Parse(typeof(ADGroupScope), textValue, true);
            }

            throw new NotSupportedException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorConvertToTypeTemplate,
                    arbitraryValue.GetType().FullName,
                    typeof(ADGroupScope).FullName));
        }

        protected override ADGroupScope ConvertFromDirectoryValue(
            int directoryValue,
            DirectoryType directoryType)
        {
            // Each test masks out every other bit, so flags such as the security bit that share
            // groupType do not affect the result. A value with none of the three scope bits still
            // reads as DomainLocal.
            ADS_GROUP_TYPE_ENUM groupType = (ADS_GROUP_TYPE_ENUM)directoryValue;
            if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) == ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP)
            {
                return ADGroupScope.DomainLocal;
            }
            if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) == ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP)
            {
                return ADGroupScope.Global;
            }
            if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) == ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP)
            {
                return ADGroupScope.Universal;
            }
            return ADGroupScope.DomainLocal;
        }

        protected override string CreateSearchLdapFilter(
            string directoryAttribute,
            SearchFilterOperator filterOperator,
            ADGroupScope propertyValue,
            AdsConnection connection)
        {
            ADS_GROUP_TYPE_ENUM groupType = ConvertToAdsGroupType(propertyValue);
            // The match is on one scope bit only, so Eq Global finds every group whose groupType
            // has the global bit set, whatever its other bits. Ne wraps the same filter in a
            // negation.
            string ldapFilter = FilterBuilder.CreateBitAndMatch(directoryAttribute, (int)groupType);
            if (filterOperator == SearchFilterOperator.Ne)
            {
                ldapFilter = FilterBuilder.CreateNegation(ldapFilter);
            }
            return ldapFilter;
        }

        protected override MaskDirectoryValueModification GetDirectoryValueModification(ADGroupScope propertyValue)
        {
            const ADS_GROUP_TYPE_ENUM directoryAttributeScopeMask
                = ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP | ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP | ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP;
            ADS_GROUP_TYPE_ENUM groupTypeFlag = ConvertToAdsGroupType(propertyValue);

            return new MaskDirectoryValueModification((int)directoryAttributeScopeMask, (int)groupTypeFlag);
        }

        /// <summary>
        /// Each defined scope maps to exactly one flag. A value outside the three members, such as
        /// an integer cast to ADGroupScope, throws ArgumentOutOfRangeException.
        /// </summary>
        private static ADS_GROUP_TYPE_ENUM ConvertToAdsGroupType(ADGroupScope groupScope)
        {
            switch (groupScope)
            {
                case ADGroupScope.DomainLocal:
                    return ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP;
                case ADGroupScope.Global:
                    return ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP;
                case ADGroupScope.Universal:
                    return ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP;
                default:
                    throw new ArgumentOutOfRangeException("groupScope");
            }
        }
    }
}
