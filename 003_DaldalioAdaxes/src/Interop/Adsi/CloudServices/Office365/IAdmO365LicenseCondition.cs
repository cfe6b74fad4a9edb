/*
 * Sets up a Microsoft 365 condition from a condition type, a logical operator and service-state
 * requirements only. Unlike the business-rule IAdmM365LicenseCondition, it neither derives from
 * IAdmCondition nor has license requirements.
 */
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Microsoft 365 license condition.
    /// </summary>
    [ComVisible(true)]
    [Guid("9EF62084-91D7-5450-B37D-8B2701B94704")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365LicenseCondition
    {
        /// <summary>
        /// The values are IsEnabled (0), IsNotEnabled (1) and ServiceSpecific (2).
        /// </summary>
        ADM_O365ACCOUNT_CONDITION_TYPE_ENUM ConditionType { get; set; }

        ADM_LOGICALOPERATION_ENUM LogicalOperator { get; set; }

        IAdmO365ServiceStateRequirement[] ServiceRequirements { get; set; }
    }
}
