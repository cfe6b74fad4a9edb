using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Logical Operator
    /// </summary>
    /// <seealso cref="IAdmBusinessRuleConditionedActions"/>
    [ComVisible(true)]
    // ReSharper disable once InconsistentNaming
    public enum ADM_LOGICALOPERATION_ENUM : int
    {
        /// <summary>
        /// The conditions will be combined using OR operator
        /// </summary>
        ADM_LOGICALOPERATION_OR = 0,
        /// <summary>
        /// The conditions will be combined using AND operator
        /// </summary>
        ADM_LOGICALOPERATION_AND = 1
    }
}
