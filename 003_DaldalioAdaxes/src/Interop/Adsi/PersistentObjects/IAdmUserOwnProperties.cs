using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
    /// <summary>
    /// Settings the service stores for a user (for example the web interface settings).
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmUserOwnProperties
    {
        string GetProperty([In] string propertyName);

        /// <summary>
        /// The value is written by WriteProperties.
        /// </summary>
        void SetProperty([In] string propertyName, [In] string propertyValue);

        void ReadProperties();

        void WriteProperties();
    }
}
