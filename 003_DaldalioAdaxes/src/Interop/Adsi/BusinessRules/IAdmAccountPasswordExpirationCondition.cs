/*
 * Read-write settings of a condition on password expiration. ExpirationType and ExpirationOperator
 * choose what is tested about the expiration, and PeriodOperator compares a period with
 * PeriodValue.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Checks when the password of an account expires.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAccountPasswordExpirationCondition : IAdmCondition
    {
        ADM_EXPIRATIONTYPE_ENUM ExpirationType { get; set; }

        ADM_EXPIRATIONOPERATOR_ENUM ExpirationOperator { get; set; }

        ADM_PERIODCOMPARISONOPERATOR_ENUM PeriodOperator { get; set; }

        int PeriodValue { get; set; }
    }
}
