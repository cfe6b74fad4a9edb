using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// The ADSI NameTranslate object (coclass of IADsNameTranslate, Windows SDK CLSID); callers cast
    /// it to their own declaration of IADsNameTranslate.
    /// </summary>
    [ComImport]
    [Guid("274FAE1F-3626-11D1-A3A4-00C04FB950DC")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ADsNameTranslate
    {
    }
}
