/*
 * A sign-in condition, inheriting ConditionType and Id, that pairs an ADM_ISOPERATOR_ENUM operator
 * with a reference to one group.
 */
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions
{
    [ComVisible(true)]
    [Guid("32299292-F8E6-5A37-8416-AB34F9C7FCAB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInGroupMemberCondition : IAdmWebUISignInCondition
    {
        ADM_ISOPERATOR_ENUM IsOperator { get; set; }

        /// <summary>
        /// Flag for direct membership only, kept apart from the operator.
        /// </summary>
        bool CheckDirectMembersOnly { get; set; }

        IAdmObjectReference Group { get; set; }
    }
}
