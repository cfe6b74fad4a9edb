using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Checks whether the initiator of the operation is an owner of the object.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmTrusteeOwnerCondition : IAdmCondition
    {
        ADM_ISOPERATOR_ENUM IsOperator { get; set; }
    }
}
