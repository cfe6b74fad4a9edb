/*
 * Dual COM interface for an IAdmCondition that pairs an ADM_ISOPERATOR_ENUM operator with an ADSI
 * user. Its shape matches the other trustee conditions.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;


    [Guid("6A3915C2-8932-46ef-AF1E-F3595EC20F7A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [CLSCompliant(false)]
    [ComVisible(true)]
    public interface IAdmTrusteeUserCondition : IAdmCondition 
    {
        ADM_ISOPERATOR_ENUM IsOperator 
        {
            get;
            set;
        }

        IADsUser User 
        {
            get;
            set;
        }
    }

}
