using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// The mechanism of performing the businessRule actions
    /// </summary>
    [ComVisible(true)]
    [Guid("C4EB468B-8FC9-45e9-806E-6DB4CF249EA9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmBusinessRuleAction : IAdmTop
    {
        /// <summary>
        /// Action executions
        /// </summary>
        ADM_ACTIONEXECUTIONOPTIONS_ENUM ExecutionOptions { get; set; }

        /// <summary>
        /// A flag if any subactions require approval request
        /// </summary>
        bool ApprovalRequired { get;}

        /// <summary>
        /// Get UI action tree element with its subelements without approval info
        /// </summary>
        IAdmAction GetAction();

        /// <summary>
        /// Merge ConditionedAction elements which belong to one command
        /// </summary>
        void SetAction([In] IAdmAction action );

        /// <summary>
        /// Get Approvers info
        /// </summary>
        IAdmRequestApproversInfo GetApproversInfo();

        /// <summary>
        /// Save Approvers info for subactions belong to one command
        /// </summary>
        void SetApproversInfo([In] IAdmRequestApproversInfo info );
    }
}
