using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
    /// <summary>
    /// How objects synchronized from other domains are managed.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmDomainSyncedObjectManagementOptions
    {
        ADM_SYNCHRONIZATIONMANAGEMENT_TYPE_ENUM ManagementType { get; set; }

        string[] ManagedDomains { get; set; }
    }
}
