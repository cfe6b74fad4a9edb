using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Operations used when a user is copied.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmCopyUserOps
    {
        /// <summary>
        /// Gets the Microsoft 365 account properties that are copied to the destination user.
        /// </summary>
        /// <param name="destinationArg">The user the properties are copied to.</param>
        IAdmM365AccountProperties GetM365PropertiesToCopy(IAdmTop destinationArg);
    }
}
