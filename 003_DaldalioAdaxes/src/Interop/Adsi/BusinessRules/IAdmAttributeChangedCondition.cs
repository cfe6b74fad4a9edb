using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Checks whether a property of the object is changed by the operation.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAttributeChangedCondition : IAdmCondition
    {
        ADM_ISOPERATOR_ENUM IsOperator { get; set; }

        string AttributeName { get; set; }
    }
}
