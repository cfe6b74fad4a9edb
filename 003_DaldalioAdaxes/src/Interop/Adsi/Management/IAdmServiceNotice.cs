using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    /// <summary>
    /// A notice published on the service notice board: its text, type, identifier and extra data.
    /// </summary>
    [ComVisible(true)]
    [Guid("E4EB8A77-B6AA-58B4-A015-2DAE53F14C0F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmServiceNotice
    {
        string Text { get; }

        ADM_SERVICENOTICETYPE_ENUM Type { get; }

        string Id { get; }

        string ExtraData { get; }
    }
}
