namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Checks whether the user has an Exchange mailbox.
    /// </summary>
    [Guid("D6D59D1D-C6DC-4391-A62F-F981DDB2FEE2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmMailboxEnabledCondition : IAdmCondition
    {
        ADM_ISOPERATOR_ENUM IsOperator { get; set; }
    }
}
