using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Represent the service that could be assigned to a user account.
    /// </summary>
    [ComVisible(true)]
    [Guid("93E9E81D-8C54-53F2-B446-80B374BE1F43")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365Service
    {
        string ServiceName { get; set; }

        string ServiceDisplayName { get; }

        bool Enabled { get; set; }
    }
}
