/*
 * Declares the second version of the custom command operation interface, under its own GUID. It
 * adds a settings object and a ping method, and callers reach it by querying for this interface on
 * an object that implements the first.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Extends <see cref="IAdmWebUICustomCommandOperation"/> with further members.
    /// </summary>
    [ComVisible(true)]
    [Guid("88F52772-4706-5CA9-9B81-457C4F3AC4C9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICustomCommandOperation2 : IAdmWebUICustomCommandOperation
    {
        IAdmWebUICustomCommandSettings Settings { get; set; }

        /// <summary>
        /// Takes no arguments and returns nothing; a caller can make it only through an interface
        /// pointer obtained by QueryInterface, so a successful call shows the object supports this
        /// version.
        /// </summary>
        void PingIAdmWebUICustomCommandOperation2();
    }
}
