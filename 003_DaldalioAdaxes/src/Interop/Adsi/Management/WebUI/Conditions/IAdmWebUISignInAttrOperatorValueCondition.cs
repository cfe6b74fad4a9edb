/*
 * A sign-in condition, inheriting ConditionType and Id, that compares a named attribute with one
 * ADSI property value by a comparison operator and a case-sensitivity flag.
 */
using Daldalio.Adaxes.Interop.Adsi.Cache;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions
{
    /// <summary>
    /// Web interface sign-in attr operator value condition.
    /// </summary>
    [ComVisible(true)]
    [Guid("90DC9FFB-368F-5D7A-94ED-45BBA0EC774F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInAttrOperatorValueCondition : IAdmWebUISignInCondition
    {
        string AttributeName { get; set; }

        ADM_COMPARISONOPERATOR_ENUM ComparisonOperator { get; set; }

        /// <summary>
        /// One value, not an array.
        /// </summary>
        IADsPropertyValue Value { get; set; }

        bool CaseSensitive { get; set; }
    }
}
