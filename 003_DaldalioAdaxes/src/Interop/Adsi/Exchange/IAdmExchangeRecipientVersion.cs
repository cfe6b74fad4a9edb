using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// The Exchange version of a recipient.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeRecipientVersion
    {
        /// <summary>
        /// Gets the version of Exchange with which the recipient was created.
        /// </summary>
        ADM_EXCHANGE_VERSION ExchangeVersion { get; }

        /// <summary>
        /// Lets a client check that the service supports this interface.
        /// </summary>
        void PingIAdmExchangeRecipientVersion();
    }
}
