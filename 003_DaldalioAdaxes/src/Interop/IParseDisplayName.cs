using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Daldalio.Adaxes.Interop
{
    /// <summary>
    /// The OLE IParseDisplayName interface (objidl.h): parses a display name into a moniker.
    /// </summary>
    [ComImport]
    [Guid("0000011a-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IParseDisplayName
    {
        [CLSCompliant(false)]
        void ParseDisplayName(IBindCtx bindContext, [MarshalAs(UnmanagedType.LPWStr)] string displayName,
            out uint cchEaten, out IMoniker monikerObject);
    }
}
