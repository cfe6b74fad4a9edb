using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// The base of the actions that perform an Exchange task on a recipient (create or delete a mailbox, mail-enable, ...).
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeTaskAction
    {
        ADM_EXCHANGETASKTYPE_ENUM TaskType { get; set; }

        string MailAlias { get; set; }

        string TargetMailAddress { get; set; }

        string TargetMailAddressType { get; set; }

        IADs AdministrativeGroup { get; set; }
    }
}
