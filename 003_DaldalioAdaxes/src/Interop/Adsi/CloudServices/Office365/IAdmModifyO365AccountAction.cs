using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Provides information about the action of modifying an O365 account.
    /// </summary>
    [ComVisible(true)]
    [Guid("E08FAA38-BC33-553E-8BEE-4F4AC42E7D5A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmModifyO365AccountAction
    {
        ADM_O365ACCOUNT_OPERATION_ENUM Operation { get; set; }

        IAdmO365AccountProperties Properties { get; set; }

        IAdmO365AccountProperties Properties2 { get; set; }

        void PingIAdmModifyO365AccountAction2();
    }
}
