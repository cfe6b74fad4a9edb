using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Adds restoring deleted objects to a directory container.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmContainer : IADsContainer
    {
        /// <summary>
        /// Restores a deleted object into this container.
        /// </summary>
        /// <param name="adsPathArg">The ADsPath or GUID path of the deleted object.</param>
        /// <param name="newRdnArg">A new RDN for the restored object, or null to keep its own.</param>
        /// <param name="restoreChildObjectsArg"><c>true</c> to restore the deleted children of the object too.</param>
        /// <returns>The restored object.</returns>
        IAdmTop RestoreHere(string adsPathArg, string newRdnArg, bool restoreChildObjectsArg);

        void PingIAdmContainer();
    }
}
