using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    /// <summary>
    /// Represents object class specific attribute friendly name.
    /// </summary>
    [ComVisible(true)]
    [Guid("E89C4A3C-C62C-5EDF-BE51-E575242AE410")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmTypeSpecificAttributeFriendlyName
    {
        string ObjectType { get; set; }

        string FriendlyName { get; set; }
    }
}
