using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Adds the warnings of each set of lazily loaded parameters.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailParameters3 : 
        IAdmExchangeMailParameters2
    {
        /// <summary>
        /// The warnings of the given set of parameters.
        /// </summary>
        string[] GetWarnings(Daldalio.Adaxes.Adsi.Exchange.GetExchangeParameterMode mode);
    }
}
