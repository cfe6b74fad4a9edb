/*
 * Dual COM interface for an IAdmCondition that pairs an ADM_ISOPERATOR_ENUM operator with an
 * IAdmBusinessUnit. CLSCompliant(false) keeps the compiler from checking it against the CLS.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;
    
    using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;


    [Guid("0AB07C17-418D-4d0c-BF32-BF8875B64690")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [CLSCompliant(false)]
    [ComVisible(true)]
    public interface IAdmTrusteeBusinessUnitCondition : IAdmCondition 
    {
        ADM_ISOPERATOR_ENUM IsOperator 
        {
            get;
            set;
        }

        IAdmBusinessUnit BusinessUnit 
        {
            get;
            set;
        }
    }

}
