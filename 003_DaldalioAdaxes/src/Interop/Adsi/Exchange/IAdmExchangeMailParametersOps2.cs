using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Reads the Exchange mail parameters of a recipient with flags.
    /// </summary>
    [ComVisible(true)]
    [Guid("1B7D38EB-8970-4652-B5DD-B2CB6E5F9457")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailParametersOps2 :
        IAdmExchangeMailParametersOps
    {
        /// <summary>
        /// Gets the Exchange mail parameters of the recipient as the flags say.
        /// </summary>
        IAdmExchangeMailParameters GetMailParameters(ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM flagsArg);

        /// <summary>
        /// Takes no arguments and returns nothing. Scripts can call it to confirm that this
        /// interface version is available on the object.
        /// </summary>
        void PingIAdmExchangeMailParametersOps2();
    }
}
