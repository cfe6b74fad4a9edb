using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Checks whether an account is enabled, disabled, locked out or expired.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAccountStatusCondition : IAdmCondition
    {
        ADM_ACCOUNTSTATUS_ENUM AccountStatus { get; set; }
    }
}
