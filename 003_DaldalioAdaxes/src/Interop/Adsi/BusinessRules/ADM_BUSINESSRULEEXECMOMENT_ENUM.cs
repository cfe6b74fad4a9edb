using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// The execution option flag
    /// </summary>
    /// <see cref="IAdmBusinessRule.ExecutionMoment" />
    [ComVisible(true)]
    // ReSharper disable once InconsistentNaming
    public enum ADM_BUSINESSRULEEXECMOMENT_ENUM : int
    {
        /// <summary>
        /// The businessrule will be executed before the actual operation
        /// </summary>
        ADM_BUSINESSRULEEXECMOMENT_BEFORE = 0,
        /// <summary>
        /// The businessrule will be executed after the actual operation
        /// </summary>
        ADM_BUSINESSRULEEXECMOMENT_AFTER = 1
    }
}
