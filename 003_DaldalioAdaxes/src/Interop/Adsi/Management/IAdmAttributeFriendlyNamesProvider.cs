/*
 * Returns attribute friendly names for an IAdmService in the language named by languageArg.
 * GetUsnChanged returns a large-integer value for the same service and takes the service as its
 * only argument.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    [Guid("7A9A6C93-D896-4364-ABC8-4504423663B7")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAttributeFriendlyNamesProvider
    {
        Daldalio.Adaxes.Interop.Adsi.DataTypes.IADsLargeInteger GetUsnChanged(
            Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService admServiceArg);

        IAdmAttributeFriendlyNames[] GetAttributeFriendlyNames(
            Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService admServiceArg,
            string languageArg);
    }
}
