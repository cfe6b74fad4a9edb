/*
 * Adds to the base delegation switches a link to full-access options, so a COM caller reaches both
 * through one dual interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Extends <see cref="IAdmWebUIExchangeDelegationSettings"/> with the full access settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("7521E2F6-BA55-51B0-A36F-81DE00B1A676")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeDelegationSettings2 : IAdmWebUIExchangeDelegationSettings
    {
        /// <summary>
        /// Getter only: callers change the returned object's properties and cannot replace the
        /// object through this interface.
        /// </summary>
        IAdmWebUIExchangeFullAccessSettings FullAccessSettings { get; }
    }
}
