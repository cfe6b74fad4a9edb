/*
 * Declares a dual COM interface for one rule that chooses the Web interface at sign-in. It holds
 * the target Web interface identifier and a collection of sign-in conditions joined by one logical
 * operator.
 */
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection
{
    /// <summary>
    /// Web interface sign-in target web UI selection rule.
    /// </summary>
    [ComVisible(true)]
    [Guid("620810FF-06CA-5DC8-ACEF-7DA12A8B473E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInTargetWebUISelectionRule
    {
        string WebUIType { get; set; }

        /// <summary>
        /// A single operator that applies to the rule's Conditions as a whole.
        /// </summary>
        ADM_LOGICALOPERATION_ENUM LogicalOperator { get; set; }

        /// <summary>
        /// Read-only reference, so callers change conditions through the collection rather than
        /// replacing it.
        /// </summary>
        IAdmWebUISignInConditionCollection Conditions { get; }
    }
}
