using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// A set of Exchange parameters whose changes are tracked.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeParametersContainer
    {
        /// <summary>
        /// True when any parameter of the container was changed.
        /// </summary>
        bool ContainsModifications { get; }
    }
}
