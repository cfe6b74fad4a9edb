using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Tells which Exchange operations the caller may perform on the object.
    /// </summary>
    [ComVisible(true)]
    [Guid("041F1B82-27DF-4684-9B56-01DC2F02678C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeAllowedOperationsInfo
    {
        /// <summary>
        /// Gets the Exchange operations allowed on the object.
        /// </summary>
        ADM_EXCHANGEOPS_ENUM[] GetAllowedExchangeOperations();

        /// <summary>
        /// Takes no arguments and returns nothing. Scripts can call it to confirm that this
        /// interface is available on the object.
        /// </summary>
        void PingIAdmExchangeAllowedOperationsInfo();
    }
}
