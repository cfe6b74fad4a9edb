using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
    /// <summary>
    /// Adds the favorite objects of the user.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmUser3 : IAdmUser2
    {
        IAdmFavorites Favorites { get; }

        /// <summary>
        /// Archives the user's home directory to a file, at the given compression level.
        /// </summary>
        void ArchiveHomeDirectory(string archiveFilePathArg, int compressionLevelArg);
    }
}
