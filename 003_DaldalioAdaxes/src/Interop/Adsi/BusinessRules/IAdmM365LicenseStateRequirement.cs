/*
 * Dual COM interface that pairs three read-write Boolean flags with an IAdmM365License reference.
 * Its GUID and the order of its members fix the COM contract, so changing either breaks existing
 * COM clients.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("FB133FB8-DF24-4193-912F-2A63ABE0EA70")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmM365LicenseStateRequirement 
    {
        bool Enabled
        {
            get;
            set;
        }

        bool LicenseState
        {
            get;
            set;
        }

        bool CanBeChecked
        {
            get;
            set;
        }

        Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365License License
        {
            get;
            set;
        }
    }

}
