/*
 * Dual COM interface that pairs three read-write Boolean flags with an IAdmM365Service reference.
 * It has the same shape as IAdmM365LicenseStateRequirement, and its GUID and member order are
 * likewise fixed by the COM contract.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("4A0B60AA-59B1-4245-B43B-CA48F8272668")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmM365ServiceStateRequirement 
    {
        bool Enabled
        {
            get;
            set;
        }

        bool ServiceState
        {
            get;
            set;
        }

        bool CanBeChecked
        {
            get;
            set;
        }

        Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365Service Service
        {
            get;
            set;
        }
    }

}
