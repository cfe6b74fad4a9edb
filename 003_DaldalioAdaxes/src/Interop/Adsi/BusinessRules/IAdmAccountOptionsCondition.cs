using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Checks the account options of an account against a mask.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAccountOptionsCondition : IAdmCondition
    {
        int AccountOptionsValue { get; set; }

        int AccountOptionsMask { get; set; }

        ADM_LOGICALOPERATION_ENUM LogicalOperator { get; set; }
    }
}
