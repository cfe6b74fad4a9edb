/*
 * Declares the second version of the base operation interface. Six of the operation interfaces
 * here derive from it and so gain a persistence flag and a ping method.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Extends <see cref="IAdmWebUIOperation"/>; web interface operation.
    /// </summary>
    [ComVisible(true)]
    [Guid("6A03A546-2D34-58E2-88A2-52974510A557")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIOperation2 : IAdmWebUIOperation
    {
        bool IsPersisted { get; set; }

        /// <summary>
        /// Takes no arguments; a successful call is possible only through a pointer obtained by
        /// QueryInterface for this interface.
        /// </summary>
        void PingIAdmWebUIOperation2();
    }
}
