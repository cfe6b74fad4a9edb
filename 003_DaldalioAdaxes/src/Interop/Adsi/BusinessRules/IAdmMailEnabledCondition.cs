namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Checks whether the object is mail-enabled in Exchange.
    /// </summary>
    [Guid("D5CB92CB-75C7-49D9-8484-7DF5B6F9EDDC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmMailEnabledCondition : IAdmCondition
    {
        ADM_ISOPERATOR_ENUM IsOperator { get; set; }
    }
}
