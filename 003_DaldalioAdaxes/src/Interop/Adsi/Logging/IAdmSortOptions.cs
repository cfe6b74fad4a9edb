using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Logging
{
    /// <summary>
    /// How the records of a log are sorted.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSortOptions
    {
        ADM_SORTDIRECTION_ENUM Direction { get; set; }

        ADM_SORTPROPERTYNAME_ENUM PropertyName { get; set; }
    }
}
