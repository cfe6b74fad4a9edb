using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Operations with mailbox.
    /// </summary>
    [ComVisible(true)]
    [Guid("8A92F597-6110-4BAD-B078-07115A7CAE6F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxOps3 :
        IAdmExchangeMailboxOps2
    {
        /// <summary>
        /// Converts the mailbox to the mailbox type given.
        /// </summary>
        void ConvertMailboxTo(ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxTypeArg);
    }
}
