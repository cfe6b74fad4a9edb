using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Additional Exchange mail operations: where the recipient is located and where it is synchronized from.
    /// </summary>
    [ComVisible(true)]
    [Guid("3720BA73-8557-4F5F-97ED-F1BBBE0EF6A1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailOps2 :
        IAdmExchangeMailOps
    {
        /// <summary>
        /// Location of the recipient (on-premises Exchange or Exchange Online).
        /// </summary>
        ADM_EXCHANGERECIPIENTLOCATION_ENUM RecipientLocation { get; }

        /// <summary>
        /// Where the recipient is synchronized from.
        /// </summary>
        ExchangeRecipientSyncSourceOptions SyncSourceInfo { get; }

        /// <summary>
        /// Takes no arguments and returns nothing. Scripts can call it to confirm that this
        /// interface version is available on the object.
        /// </summary>
        void PingIAdmExchangeMailOps2();
    }
}
