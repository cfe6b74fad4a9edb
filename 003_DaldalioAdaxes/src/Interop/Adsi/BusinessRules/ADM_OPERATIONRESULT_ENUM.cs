using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Action Result
    /// </summary>
    /// <seealso cref="IAdmBusinessRuleConditionedActions"/>
    [ComVisible(true)]
    // ReSharper disable once InconsistentNaming
    public enum ADM_OPERATIONRESULT_ENUM : int
    {
        /// <summary>
        /// The business rule completed successfully
        /// </summary>
        ADM_OPERATIONRESULT_SUCCEEDED = 0,
        /// <summary>
        /// The business rule resulted in an error
        /// </summary>
        ADM_OPERATIONRESULT_FAILED = 1,
        /// <summary>
        /// The business rule execution was suspended
        /// </summary>
        ADM_OPERATIONRESULT_SUSPENDED = 2
    }
}
