/*
 * Adds change password parameters as an IAdmWebUIChangePasswordSettings object and keeps the
 * inherited custom message.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Extends <see cref="IAdmWebUIChangePasswordOperation"/> with further members.
    /// </summary>
    [ComVisible(true)]
    [Guid("26B93837-7233-5256-B2F4-FF94C15D1F42")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIChangePasswordOperation2 : IAdmWebUIChangePasswordOperation
    {
        IAdmWebUIChangePasswordSettings Parameters { get; set; }

        void PingAdmWebUIChangePasswordOperation2();
    }
}
