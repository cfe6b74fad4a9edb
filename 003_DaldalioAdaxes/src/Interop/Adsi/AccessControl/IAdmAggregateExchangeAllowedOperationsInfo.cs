using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
    /// <summary>
    /// Tells which Exchange operations the user may perform.
    /// </summary>
    [ComVisible(true)]
    [Guid("5DDAEDFC-5BFD-4999-A632-AC7B2B58D3DF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAggregateExchangeAllowedOperationsInfo
    {
        Exchange.ADM_EXCHANGEOPS_ENUM[] GetAllowedExchangeOperations();

        /// <summary>
        /// Pings this object to make sure the RPC proxy is connected
        /// </summary>
        /// <remarks>Not to use directly</remarks>
        void PingIAdmAggregateExchangeAllowedOperationsInfo();
    }
}
