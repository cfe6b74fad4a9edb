using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Checks the result of the operation.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmOperationResultCondition : IAdmCondition
    {
        ADM_OPERATIONRESULT_ENUM OperationResult { get; set; }
    }
}
