/*
 * Names the Type property as the discriminator for the base converter, and maps each business unit
 * membership type value to a concrete BusinessUnitMembershipRule subclass.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits.MembershipRule;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
    public class BusinessUnitMembershipRuleConverter : AbstractClassConverter<BusinessUnitMembershipRule, ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM>
    {
        /// <summary>
        /// Discriminator property name handed to the base converter. It has to match the property
        /// name used in the JSON.
        /// </summary>
        protected override string PropertyName => "Type";

        /// <summary>
        /// Five enum values map to five rule classes. Any other value returns null, which leaves
        /// the outcome to AbstractClassConverter.
        /// </summary>
        protected override Type TryDetermineType(ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM typeId)
        {
            switch (typeId)
            {
                case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_QUERY:
                    return typeof (BusinessUnitQueryRule);
                case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_CONTAINER:
                    return typeof (BusinessUnitContainerRule);
                case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_GROUP:
                    return typeof (BusinessUnitGroupRule);
                case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_SPECIFIC:
                    return typeof (BusinessUnitSpecificObjectRule);
                case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_OWNER:
                    return typeof (BusinessUnitOwnerRule);
                default:
                    return null;
            }
        }
    }
}
