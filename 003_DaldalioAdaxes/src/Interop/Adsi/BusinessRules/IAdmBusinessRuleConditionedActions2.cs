using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Selects the actions that are to be executed when conditions are met
    /// </summary>
    [CLSCompliant(false)]
    [ComVisible(true)]
    [Guid("401BB446-2472-4DE9-8B0B-97CD3BA46937")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmBusinessRuleConditionedActions2 : IAdmBusinessRuleConditionedActions
    {
        /// <summary>
        /// Each element is evaluated only when the main conditions are not met; together with
        /// ElseActions this forms an if, else-if, else chain.
        /// </summary>
        IAdmCollection ElseIfConditionedActions { get; }

        IAdmCollection ElseActions { get; }

        /// <summary>
        /// Placeholder member kept so the dual interface layout does not shift for COM clients.
        /// </summary>
        void PingIAdmBusinessRuleConditionedActions2();
    }
}
