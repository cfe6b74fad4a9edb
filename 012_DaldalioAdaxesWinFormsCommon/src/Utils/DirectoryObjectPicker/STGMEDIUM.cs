using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.WinForms.Common.Utils.DirectoryObjectPicker;

/// <summary>
/// Mirrors the native OLE STGMEDIUM; keep field order unchanged for marshaling.
/// </summary>
internal struct STGMEDIUM
{
    public uint tymed;           // TYMED enum value
    public IntPtr hGlobal;       // Handle to global memory
    [MarshalAs(UnmanagedType.IUnknown)]
    public object pUnkForRelease; // IUnknown pointer for release
}
