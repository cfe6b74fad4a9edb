/*
 * Pairs an object reference with an IsOperator. The mail-enabled, mailbox-enabled and
 * trustee-owner conditions use the same operator type.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Checks whether an object exists.
    /// </summary>
    [Guid("A94A1853-F243-4D00-BD7A-F5CF96DEBC50")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmObjectExistsCondition : IAdmCondition
    {
        IAdmObjectReference ObjectToCheck { get; set; }

        ADM_ISOPERATOR_ENUM IsOperator { get; set; }
    }
}
