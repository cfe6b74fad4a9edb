/*
 * Describes a sign-in operation on a dual COM interface. Callers set the client host and user
 * name.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebInterface
{
    /// <summary>
    /// Represents management operation "Sign In".
    /// </summary>
    [ComVisible(true)]
    [Guid("EFCDC449-EF54-5758-8319-7DD52E6CBAD4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSignInAction
    {
        string ClientHost { get; set; }

        string Username { get; set; }

        /// <summary>
        /// Read-only: tells whether an exception occurred.
        /// </summary>
        bool HasException { get; }
    }
}
