/*
 * Dual COM interface for a read-only member list. It exposes a count and returns each member as an
 * IAdmTop by integer index.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessUnits
{
    using System;
    using System.Runtime.InteropServices;
    

    [Guid("BA72F379-B1E2-4976-AB8F-3368F7C7F89B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmBusinessUnitMembers 
    {
        int Count
        {
            get;
        }

        IAdmTop GetObject(int index);
    }
}
