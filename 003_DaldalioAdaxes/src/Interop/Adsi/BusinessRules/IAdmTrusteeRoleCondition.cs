/*
 * Dual COM interface for an IAdmCondition that pairs an ADM_ISOPERATOR_ENUM operator with an
 * IAdmRole. Its shape matches the other trustee conditions.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Interop.Adsi.AccessControl;


    [Guid("F03437E4-F575-43b7-9D1F-8DE6157EF83E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [CLSCompliant(false)]
    [ComVisible(true)]
    public interface IAdmTrusteeRoleCondition : IAdmCondition 
    {
        ADM_ISOPERATOR_ENUM IsOperator 
        {
            get;
            set;
        }

        IAdmRole Role 
        {
            get;
            set;
        }
    }

}
