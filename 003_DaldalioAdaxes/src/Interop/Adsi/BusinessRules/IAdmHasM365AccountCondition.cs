using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Checks whether an object has a Microsoft 365 account.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmHasM365AccountCondition : IAdmCondition
    {
        ADM_ISOPERATOR_ENUM IsOperator { get; set; }
    }
}
