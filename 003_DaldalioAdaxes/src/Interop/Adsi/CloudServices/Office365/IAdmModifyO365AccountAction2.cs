using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Provides information about the action of modifying an O365 account.
    /// </summary>
    [ComVisible(true)]
    [Guid("F3AA5E96-51BE-534C-917A-38DA75BFC125")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmModifyO365AccountAction2 : IAdmModifyO365AccountAction
    {
    }
}
