/*
 * Returns attribute aliases for an IAdmService, and through GetUsnChanged a large-integer value
 * for the same service. Both calls take the service as their only argument.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    [Guid("5996B9C5-F085-4F66-A09E-B3EA269252B6")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmAttributeAliasProvider
    {
        Daldalio.Adaxes.Interop.Adsi.DataTypes.IADsLargeInteger GetUsnChanged(
            Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService admServiceArg);

        IAdmAttributeAlias[] GetAliases(
            Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService admServiceArg);
    }
}
