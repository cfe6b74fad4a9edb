using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Extends <see cref="IAdmO365AccountProperties"/> with the time of the last directory
    /// synchronization of the account.
    /// </summary>
    [ComVisible(true)]
    [Guid("061857DE-CD1E-5CB0-A630-47471F0AA661")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365AccountProperties2 : IAdmO365AccountProperties
    {
        /// <summary>
        /// DateTime.MinValue when the time is not known.
        /// </summary>
        DateTime LastDirSyncTimeUtc { get; }
    }
}
