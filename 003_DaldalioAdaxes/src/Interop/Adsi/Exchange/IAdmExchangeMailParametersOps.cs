using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Reads and writes the Exchange mail parameters of a recipient.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailParametersOps
    {
        void PingIAdmExchangeMailParametersOps();

        IAdmExchangeMailParameters GetMailParameters();

        void SetMailParameters(IAdmExchangeMailParameters parametersArg, ADM_SET_EXCHANGE_PARAMS_FLAGS_ENUM flagsArg);
    }
}
