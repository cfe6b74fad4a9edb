using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Selects the actions that are to be executed when conditions are met
    /// </summary>
    [CLSCompliant(false)]
    [ComVisible(true)]
    [Guid("CE0B8EDC-DAD1-4bbd-A1F4-C8D9502E82D4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmBusinessRuleConditionedActions : IAdmTop
    {
        /// <summary>
        /// A collection of IAdmCondition objects
        /// </summary>
        IAdmCollection Conditions { get;}

        /// <summary>
        /// The logical operation used to combine the conditions
        /// </summary>
        ADM_LOGICALOPERATION_ENUM ConditionsLogicalOperation { get; set; }

        /// <summary>
        /// A collection of IAdmAction objects
        /// </summary>
        IAdmCollection Actions { get;}

    }
}
