using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.DataTypes
{
    /// <summary>
    /// Redeclaration of the ADSI interface for 64-bit integers; the GUID and member order must
    /// match the system definition.
    /// </summary>
    [ComImport]
    [Guid("9068270B-0939-11D1-8BE1-00C04FD8D503")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IADsLargeInteger
    {
        int HighPart { get; set; }

        int LowPart { get; set; }
    }
}
