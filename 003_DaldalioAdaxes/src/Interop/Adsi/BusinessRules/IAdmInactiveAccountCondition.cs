using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Checks for how long an account has been inactive.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmInactiveAccountCondition : IAdmCondition
    {
        ADM_PERIODCOMPARISONOPERATOR_ENUM PeriodOperator { get; set; }

        /// <summary>
        /// The inactivity period, in weeks.
        /// </summary>
        int PeriodValue { get; set; }
    }
}
