/*
 * Declares a business-rule condition on Microsoft 365 accounts built from a condition type, a
 * logical operator and arrays of license and service requirements. Unlike
 * IAdmO365LicenseCondition, it also carries a license array.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Checks the Microsoft 365 licenses and services of an account.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmM365LicenseCondition : IAdmCondition
    {
        ADM_M365ACCOUNT_CONDITION_TYPE_ENUM ConditionType { get; set; }

        ADM_LOGICALOPERATION_ENUM LogicalOperator { get; set; }

        /// <summary>
        /// Arrays cross COM as SAFEARRAYs, and a null array and an empty one stay distinct to the
        /// receiving side.
        /// </summary>
        IAdmM365LicenseStateRequirement[] LicenseRequirements { get; set; }

        IAdmM365ServiceStateRequirement[] ServiceRequirements { get; set; }
    }
}
