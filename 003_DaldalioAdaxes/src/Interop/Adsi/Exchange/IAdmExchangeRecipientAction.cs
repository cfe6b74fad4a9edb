using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents an Exchange task on a recipient (mail-enabling, mail-disabling); the task and its
    /// target address are those of IAdmExchangeTaskAction.
    /// </summary>
    [ComVisible(true)]
    [Guid("F07A3A4E-1B34-4A6E-92AB-309385F27964")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeRecipientAction : IAdmExchangeTaskAction
    {
    }
}
